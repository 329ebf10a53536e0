using System.Collections;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;

/// <summary>
/// Kept across levels: switches scenes behind the main screen mask and hands the back key to the
/// current scene.
/// </summary>
public class GameMainController : MonoBehaviour, ITallenorSceneManagerController
{
	private static GameMainController mSharedController;
	
	private GameSceneId mNextSceneId = GameSceneId.Main;
	private GameSceneManagerBase mCurrentSceneManager;
	
	public static GameMainController SharedController
	{
		get
		{
			return mSharedController;
		}
	}
	
	public GameSceneId EnterStoreFromScene { get; set; }
	public bool ScreenPopupIsShowing { get; set; }
	public bool SceneSwitchTransitionFinished { get; private set; }
	public Transform ScreenRootTrans { get; private set; }
	public TallenorUIScreenMask MainScreenMask { get; private set; }
	
	public bool MusicIsOn
	{
		get
		{
			return TallenorGlobalDefs.Settings_MusicIsOn;
		}
		set
		{
			TallenorGlobalDefs.Settings_MusicIsOn = value;
		}
	}
	
	void Awake()
	{
		mSharedController = this;
		
		ScreenRootTrans = new GameObject("ScreenRoot").transform;
		ScreenRootTrans.parent = transform;
		
		GameObject maskObject = new GameObject("ScreenMask");
		maskObject.transform.parent = ScreenRootTrans;
		MainScreenMask = maskObject.AddComponent<TallenorUIScreenMask>();
	}
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		TallenorAdRewardController.SharedController.InitAdReward();
		
		StartCoroutine(SwitchScene());
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && mCurrentSceneManager != null)
		{
			mCurrentSceneManager.ProcessBackEvent();
		}
	}
	
	public void WillSwitchNextScene(GameSceneId pSceneId)
	{
		mNextSceneId = pSceneId;
	}
	
	public void SceneManagerPlayEnded()
	{
		// A scene ending while a switch runs is already being replaced.
		if (SceneSwitchTransitionFinished)
		{
			StartCoroutine(SwitchScene());
		}
	}
	
	private IEnumerator SwitchScene()
	{
		SceneSwitchTransitionFinished = false;
		
		yield return ScreenFadeMask(new Color(0f, 0f, 0f, 1f), 0.3f);
		
		Application.LoadLevel(mNextSceneId.ToString());
		
		foreach (GameSceneManagerBase sceneManager in FindObjectsOfType<GameSceneManagerBase>())
		{
			sceneManager.MainController = this;
			sceneManager.SceneId = mNextSceneId;
			mCurrentSceneManager = sceneManager;
		}
		
		yield return ScreenFadeMask(Color.clear, 0.3f);
		
		SceneSwitchTransitionFinished = true;
	}
	
	public void RequestCleanAssets()
	{
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Fades the main screen mask to pColor over pSeconds.
	/// </summary>
	public Coroutine ScreenFadeMask(Color pColor, float pSeconds)
	{
		return StartCoroutine(FadeMask(pColor, pSeconds));
	}
	
	private IEnumerator FadeMask(Color pColor, float pSeconds)
	{
		Color startColor = MainScreenMask.color;
		
		for (float time = 0f; time < pSeconds; time += Time.deltaTime)
		{
			MainScreenMask.color = Color.Lerp(startColor, pColor, time / pSeconds);
			yield return null;
		}
		
		MainScreenMask.color = pColor;
	}
}
