public interface IGameUIButtonIdentifier
{
	GameButtonId ButtonId { get; }
}
