/*
 * Acts as the shared base for game scenes. It blocks UI input while the scene is locked (GameData
 * does not allow entering SceneId) or while a store product-info request is running. It routes the
 * common buttons to scene switches through the GameMainController, and it runs the store entry
 * flow: a StoreKit support check, an optional parental gate, a product info refresh, then the
 * switch. For a locked scene it waits for the switch transition, then creates a lock mask whose
 * finish callback may move to the map or the store. PlayStart and PlayEnd bracket activity time
 * counting keyed by scene name, and one AudioSource on this object plays clips loaded from
 * Resources.
 */
using System.Collections;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using TabTale.Plugins.PSDK;
using UnityEngine;

public abstract class GameSceneManagerBase : TallenorSceneManagerBase
{
	public string sceneLockMaskObjectPrefabName = "common_scene_lock_mask";
	protected GameMainController mGameMainController;

	protected bool mStoreProductInfoIsProcessing;
	private GameSceneLockMask mGameSceneLockMask;
	public string mSceneName;
	
	public GameSceneId SceneId { get; set; }
	
	/// <summary>
	/// The typed reference is only updated when the controller is a GameMainController; otherwise
	/// mGameMainController keeps its previous value, which starts as null.
	/// </summary>
	public override ITallenorSceneManagerController MainController
	{
		set
		{
			base.MainController = value;
			
			if (mMainController != null && mMainController as GameMainController != null)
			{
				mGameMainController = (GameMainController)mMainController;
			}
		}
	}
	
	protected override void Init()
	{
		base.Init();
		
		mStoreProductInfoIsProcessing = false;
	}
	
	/// <summary>
	/// A locked scene blocks all UI. Otherwise UI is blocked while the store flow runs, so repeated
	/// store taps are ignored until it finishes.
	/// </summary>
	protected virtual bool AllowUITouch
	{
		get
		{
			if (ShouldLockScene)
			{
				return false;
			}
			
			return !mStoreProductInfoIsProcessing;
		}
	}
	
	/// <summary>
	/// Scene touch is refused only while the mask exists and is still processing; in every other
	/// case the base decides.
	/// </summary>
	protected override bool AllowSceneTouch
	{
		get
		{
			if (ShouldLockScene && mGameSceneLockMask != null && mGameSceneLockMask.SceneLockMaskIsProcessing)
			{
				return false;
			}
			
			return base.AllowSceneTouch;
		}
	}
	
	protected virtual bool ShouldLockScene
	{
		get
		{
			return !GameData.SharedData.IsSceneAllowEnter(SceneId);
		}
	}
	
	/// <summary>
	/// The processing flag is cleared on every path before the scene switch or the failure
	/// callback. If StoreKit is unsupported, only the alert is shown and pFailureAction is not
	/// called.
	/// </summary>
	protected IEnumerator UpdateProductInfosAndEnterStore(System.Action pFailureAction = null)
	{
		mStoreProductInfoIsProcessing = true;
		bool canEntered = false;
		
		GamePluginManager pluginManager = GamePluginManager.ShareManager;
		
		if (!pluginManager.StoreKitIsSupported)
		{
			// 当前系统不支持应用内购买，请更新系统后再尝试购买应用内物品！
			yield return StartCoroutine(pluginManager.AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_not_supported"), Localization.Get("txt_prompt_button_ok")));
			
			mStoreProductInfoIsProcessing = false;
		}
		else
		{
			// Without a parental gate the user counts as verified at once; with one, the gate's
			// callback sets the result, and failing it leads to pFailureAction.
			bool isVerifyed = !pluginManager.IsParentalGateEnabled;
			
			if (!isVerifyed)
			{
				yield return StartCoroutine(pluginManager.ShowParentalGate(delegate(bool pIsverified) {
					isVerifyed = pIsverified;
				}));
			}
		
			if (isVerifyed)
			{
				if (!pluginManager.StoreProductInfoIsUpdated)
				{
					yield return StartCoroutine(pluginManager.StoreKitUpdateProductInfos());
				}
				
				canEntered = true;
			}
			
			mStoreProductInfoIsProcessing = false;
		
			if (canEntered)
			{
				// The current scene is recorded before the switch is requested.
				mGameMainController.EnterStoreFromScene = SceneId;
				mGameMainController.WillSwitchNextScene(GameSceneId.Store);
				
				PlayEnd();
			}
			else if (pFailureAction != null)
			{
				pFailureAction();
			}
		}
	}
	
	protected virtual void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if (!AllowUITouch)
		{
			return;
		}

		// Only buttons that implement IGameUIButtonIdentifier are routed; other buttons are
		// ignored.
		if (pButton as IGameUIButtonIdentifier != null)
		{
			ProcessButtonClick((IGameUIButtonIdentifier)pButton);
		}
	}
	
	protected virtual void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		if (!AllowUITouch)
		{
			return;
		}

		pButton.Pressed = pIsDown;
	}
	
	protected virtual void OnSwitchSpriteButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton)
	{
		if (!AllowUITouch)
		{
			return;
		}

		if (pButton as IGameUIButtonIdentifier != null)
		{
			ProcessButtonClick((IGameUIButtonIdentifier)pButton);
		}
	}
	
	protected virtual void OnSwitchSpriteButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton, bool pIsDown)
	{
		if (!AllowUITouch)
		{
			return;
		}

		pButton.Pressed = pIsDown;
	}
	
	/** return:
	*	false:	no process
	*	true:	has processed
	*/
	protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
	{
		// This returns false for ids not handled here, so an override can tell whether the base
		// handled the click.
		bool ret = true;
		
		switch (pButton.ButtonId)
		{
			case GameButtonId.Common_Home:
				{
					mGameMainController.WillSwitchNextScene(GameSceneId.Main);
					
					PlayEnd();
				}
				break;
			
			case GameButtonId.Common_Map:
				{
					mGameMainController.WillSwitchNextScene(GameSceneId.Map);
					
					PlayEnd();
				}
				break;
			
			case GameButtonId.Common_Store:
				{	
					StartCoroutine(UpdateProductInfosAndEnterStore());
				}
				break;
			
			case GameButtonId.Common_Music:
				{
					mMainController.MusicIsOn = !mMainController.MusicIsOn;
				}
				break;
			
			default:
				{
					ret = false;
				}
				break;
		}
		
		return ret;
	}
	
	public override bool ProcessBackEvent()
	{
		// Back handling runs in this order: first the Android plugin, then an active lock mask,
		// then the base. A true result means the event was consumed.
		if (Application.platform == RuntimePlatform.Android && PSDKMgr.Instance.OnBackPressed())
		{
			return true;
		}
		
		if (mGameSceneLockMask != null && mGameSceneLockMask.SceneLockMaskIsProcessing)
		{
			mGameSceneLockMask.ProcessBackEvent();
			return true;
		}
		
		return base.ProcessBackEvent();
	}
	
	protected override void PlayStart()
	{
		base.PlayStart();
		StartCoroutine(CheckCreateSceneLockMask());
		// An empty scene name skips activity time counting; PlayEnd looks the name up the same
		// way, so start and end use the same key.
		mSceneName = GameData.SharedData.mSceneName[SceneId];
		
		if (mSceneName != string.Empty)
		{
			TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
		}
	}
	
	protected override void PlayEnd()
	{
		base.PlayEnd();
	
		mSceneName = GameData.SharedData.mSceneName[SceneId];
		
		if (mSceneName != string.Empty)
		{
			TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
		}
	}
	
	/// <summary>
	/// This returns early when the scene is unlocked or a mask already exists. It then polls at
	/// each end of frame until the transition is done. If the prefab fails to load, no mask is set
	/// and AllowSceneTouch falls back to the base.
	/// </summary>
	private IEnumerator CheckCreateSceneLockMask()
	{
		if (!ShouldLockScene)
		{
			yield break;
		}
		
		if (mGameSceneLockMask != null)
		{
			yield break;
		}
		
		while(!mGameMainController.SceneSwitchTransitionFinished)//等待加载动画结束
		{
			yield return new WaitForEndOfFrame();
		}
		
		GameObject sceneLockMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
		
		if (sceneLockMaskObject != null)
		{
			mGameSceneLockMask = sceneLockMaskObject.GetComponent<GameSceneLockMask>();
			mGameSceneLockMask.OwenerSceneId = SceneId;
			mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
			
		}
	}
	
	private void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
	{
		// The reference is cleared first, so back events go to the base again. Button ids other
		// than Map and Store only trigger the asset cleanup and stay in this scene.
		mGameSceneLockMask = null;		
		mGameMainController.RequestCleanAssets();
		
		switch (pButtonId)
		{
			case GameButtonId.Common_Map:
				{
					mGameMainController.WillSwitchNextScene(GameSceneId.Map);
					
					PlayEnd();
				}
				break;
			
			case GameButtonId.Common_Store:
				{
					mGameMainController.EnterStoreFromScene = SceneId;
					mGameMainController.WillSwitchNextScene(GameSceneId.Store);
					
					PlayEnd();
				}
				break;
		}
	}
	//播放脚本调用
	public void PlayAudio(TallenorRoleIdleAnimAudioData pAudioData)
	{
		// Nothing plays when the music setting is off. The AudioSource is added lazily on the
		// first call.
		if (!TallenorGlobalDefs.Settings_MusicIsOn)
		{
			return;
		}
		
		if (audio == null)
		{
			gameObject.AddComponent(typeof(AudioSource));
			audio.playOnAwake = false;
		}
		if( audio == null || pAudioData == null|| !audio.enabled)
		{
			return;
		}
		
		if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
		{
			return;
		}
		
		// When the requested clip is already assigned and both it and the request are looping, the
		// sound is left running without a restart; when only the loop setting differs, it is
		// switched in place.
		if (audio.clip != null && audio.clip.name == pAudioData.AudioResourceName)
		{
			if (audio.loop && pAudioData.AudioIsLoop)
			{
				return;
			}
			
			// Turning off looping lets the current pass finish without a restart; for example, a
			// looping clip asked for once plays to its end and then stops.
			if (audio.loop)//循环->单次
			{
				audio.loop = false;
				return;
			}
			else if (pAudioData.AudioIsLoop)
			{
				audio.loop = true;//单次->循环
				if (!audio.isPlaying)
				{
					audio.Play();
				}
				return;
			}
		}
		
		// The previous clip is unloaded before the new one loads, so at most one clip from this
		// object stays loaded.
		if (audio.clip != null)
		{
			Resources.UnloadAsset(audio.clip);
			audio.clip = null;
		}
		
		AudioClip audioClip = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)) as AudioClip;
		
		if (audioClip == null)
		{
			return;
		}
		
		audio.clip = audioClip;
		audio.loop = pAudioData.AudioIsLoop;
		audio.Play();
	}
	
	public void StopAudio(TallenorRoleIdleAnimAudioData pAudioData)
	{
		if (audio == null || pAudioData == null)
		{
			return;
		}

		if (!audio.isPlaying)
		{
			return;
		}

		if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
		{
			return;
		}

		// Only the clip currently assigned is stopped and unloaded; a request naming a different
		// clip leaves playback alone.
		if (audio.clip.name == pAudioData.AudioResourceName)
		{
			audio.Stop();
			Resources.UnloadAsset(audio.clip);
			audio.clip = null;
		}

	}
}
