public enum GameButtonId
{
	Common_Home,
	Common_Map,
	Common_Store,
	Common_Music,
	Store_Preview_Buy
}
