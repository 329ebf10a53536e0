using RenreRia.GlobalCommon;

public class GameUISpriteIDButton : TallenorUIWidget<TallenorUISpriteButtonData>, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;
	
	public GameButtonId ButtonId
	{
		get
		{
			return buttonId;
		}
	}
}
