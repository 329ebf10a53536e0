/*
 * During Init, after the base setup, hooks the click and press events of the plain sprite buttons
 * and the switch sprite buttons found under this scene object to their matching handlers.
 */
using RenreRia.GlobalCommon;

/// <summary>
/// The scene manager of every scene: handles the common buttons under it.
/// </summary>
public class GameCommonSceneManager : GameSceneManagerBase
{
	protected override void Init()
	{
		base.Init();
		
		// Only buttons that are active when Init runs are found, so buttons added or turned on
		// later get no handlers.
		foreach (TallenorUIWidget<TallenorUISpriteButtonData> button in GetComponentsInChildren<TallenorUIWidget<TallenorUISpriteButtonData>>())
		{
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
		}
		
		foreach (TallenorUIWidget<TallenorUISwitchSpriteButtonData> button in GetComponentsInChildren<TallenorUIWidget<TallenorUISwitchSpriteButtonData>>())
		{
			button.onWidgetClicked += OnSwitchSpriteButtonClicked;
			button.onWidgetPressed += OnSwitchSpriteButtonPressed;
		}
	}
}
