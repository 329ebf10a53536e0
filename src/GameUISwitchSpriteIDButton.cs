using RenreRia.GlobalCommon;

public class GameUISwitchSpriteIDButton : TallenorUIWidget<TallenorUISwitchSpriteButtonData>, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;
	
	public GameButtonId ButtonId
	{
		get
		{
			return buttonId;
		}
	}
	
	/// <summary>
	/// A click flips the switch between its on and off sprites.
	/// </summary>
	protected override void OnClick()
	{
		data.isOn = !data.isOn;
		Pressed = false;
		
		base.OnClick();
	}
}
