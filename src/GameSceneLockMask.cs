using System;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// Covers a locked scene until its Map or Store button is clicked, then removes itself.
/// </summary>
public class GameSceneLockMask : MonoBehaviour
{
	public Action<GameButtonId> onSceneLockMaskProcessFinished;
	
	public GameSceneId OwenerSceneId { get; set; }
	public bool SceneLockMaskIsProcessing { get; private set; } = true;
	
	void Start()
	{
		foreach (GameUISpriteIDButton button in GetComponentsInChildren<GameUISpriteIDButton>())
		{
			button.onWidgetClicked += OnButtonClicked;
		}
	}
	
	private void OnButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		GameButtonId buttonId = ((GameUISpriteIDButton)pButton).buttonId;
		
		if (buttonId == GameButtonId.Common_Map || buttonId == GameButtonId.Common_Store)
		{
			Finish(buttonId);
		}
	}
	
	/// <summary>
	/// The back key leaves for the map.
	/// </summary>
	public void ProcessBackEvent()
	{
		Finish(GameButtonId.Common_Map);
	}
	
	private void Finish(GameButtonId pButtonId)
	{
		if (!SceneLockMaskIsProcessing)
		{
			return;
		}
		
		SceneLockMaskIsProcessing = false;
		
		if (onSceneLockMaskProcessFinished != null)
		{
			onSceneLockMaskProcessFinished(pButtonId);
		}
		
		Destroy(gameObject);
	}
}
