public enum GameSceneId
{
	Main,
	Map,
	Store,
	/// <summary>
	/// The play scene that stays locked until the full version is bought.
	/// </summary>
	Dress
}
