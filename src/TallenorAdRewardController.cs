/*
 * Wraps PSDK services for rewarded videos, the app shelf, interstitial and session-start
 * locations, and analytics, in a MonoBehaviour reached through a lazily created shared instance.
 * InitAdReward subscribes the handlers to PSDK events and fetches the services; the ad and
 * analytics methods depend on what it stores. PlayRewardVideo shows a video, waits for flags that
 * the close-with-result event sets, and reports the reward through a callback. showPopUp queues
 * callbacks and retries the session-start location for a limited budget, turning off UI camera
 * input once it shows. OnClosed turns that input back on and, for interstitials, records a
 * cooldown time in GameData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale.Plugins.PSDK;

public class TallenorAdRewardController : MonoBehaviour
{
	private static TallenorAdRewardController mTallenorAdRewardController = null;	
	
	/// <summary>
	/// When no instance is stored, a new GameObject is created and the added component becomes the
	/// shared one.
	/// </summary>
	public static TallenorAdRewardController SharedController
	{
		get
		{

			if (mTallenorAdRewardController == null)
			{
				GameObject controllerObject = new GameObject("TallenorAdRewardController");

				mTallenorAdRewardController = controllerObject.AddComponent<TallenorAdRewardController>();
			}

			return mTallenorAdRewardController;
		}
	}
	
	/// <summary>
	/// Set by the close event and checked by PlayRewardVideo's first wait loop.
	/// </summary>
	private bool mIsAdsClosed;
	/// <summary>
	/// Set together with mShouldReward once the result is known; ends PlayRewardVideo's second wait
	/// loop.
	/// </summary>
	private bool mResultNotified;
	private bool mShouldReward;
	/// <summary>
	/// Guards PlayRewardVideo against a second run while one video is in progress.
	/// </summary>
	private bool mIsAdPlaying;
	
	public IEnumerator PlayRewardVideo (Action<bool> pEndAction)
	{
		// A call made during playback ends at once and does not invoke its callback.
		if (mIsAdPlaying)
		{
			yield break;
		}
		
		bool result = false;
		
		// When no ad is ready, the callback still runs, and it receives false.
		if (IsAdReady ())
		{
			mIsAdPlaying = true;
			
			// Music is turned off for the video and set back to its earlier value after the close,
			// not simply switched on.
			bool isMusicOn = mGameMainController.MusicIsOn;
			
			if (isMusicOn)
			{
				mGameMainController.MusicIsOn = false;
			}
			
			Show ();
			
			// Show clears the flags before it displays the ad, so flags left over from an earlier
			// video cannot end this wait early.
			while (!mIsAdsClosed)
			{
				yield return new WaitForEndOfFrame ();
			}
			
			mGameMainController.MusicIsOn = isMusicOn;
			
			while (!mResultNotified)
			{
				yield return new WaitForEndOfFrame ();
			}
			
			// The reward is read only after both flags have been set.
			mIsAdPlaying = false;
			result = mShouldReward;
		}
		
		if (pEndAction != null)
		{
			pEndAction (result);
		}
	}
	
	public bool IsAdReady ()
	{
		if (_rewardedAdsService == null)
		{

			Debug.Log("Null -- appShelf");
			return false;
		}
		
		return _rewardedAdsService.IsAdReady();
	}
	
	public bool IsAdPlaying()
	{
		if (_rewardedAdsService == null)
		{
			
			Debug.Log("Null -- RewardedAds");
			return false;
		}

		return _rewardedAdsService.IsAdPlaying ();	
	}

	public bool IsAppShelfLocationSucceed = false;
	public bool IsSessionStartLocationSucceed = false;
	
	#region Reward Ad

	/// <summary>
	/// The getter creates an instance when none exists, so if this is called on any other
	/// component, that component destroys itself and stops.
	/// </summary>
	public void InitAdReward ()
	{
		if (SharedController != null && SharedController != this)
		{
			Destroy(this);
			return;
		}
		else
		{
			DontDestroyOnLoad(this);
		}
		
		ResetAdsStatus ();


		mGameMainController = GameMainController.SharedController;
		
		// Each call adds another subscription, so calling this twice makes every handler run
		// twice.
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent += adWillShow;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent += adIsNotReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent += adIsReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedVideoClosedWithResult;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent += OnLocationLoaded;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent += OnLocationFailed;
		PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += OnShown;
		PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent += OnClosed;
		PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent += OnConfigurationLoaded;
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += onPsdkResumeEvent;
		
		// The services are fetched only when Setup succeeds; otherwise the fields stay null,
		// IsAdReady returns false, and Show and the app-shelf methods try to fetch them again
		// later.
		if (PSDKMgr.Instance.Setup (null, null))
		{
			_rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService ();
			_appShelf = PSDKMgr.Instance.GetAppShelf();
			_locationManager = PSDKMgr.Instance.GetLocationManagerService();
			appFlyerService = PSDKMgr.Instance.GetAppsFlyerService();
			
			analyticsService = PSDKMgr.Instance.GetAnalyticsService(true);
			
			// If analytics is unavailable, this returns here and the lifecycle settings below are
			// not applied. The Activities* logging methods then log nothing.
			if (analyticsService == null)
			{
				Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
				return;
			}
			
			IPsdkAppLifeCycleManager lcManager = PSDKMgr.Instance.GetAppLifecycleManager();
			if (lcManager != null)
			{
				lcManager.SetConfigParams(300L, 3600L); //Interval based on app lifec cycle
			}
		}
	}
	
	public IPsdkAppsFlyer AppFlyerService
	{
		get
		{
			return appFlyerService;
		}
	}
	
	/// <summary>
	/// Fetches the analytics service again and logs an error when it is still unavailable.
	/// </summary>
	void OnPsdkReady ()
	{
		
		analyticsService = PSDKMgr.Instance.GetAnalyticsService(true);

		if (analyticsService == null)
		{
			Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
			return;
		}
	}

	/// <summary>
	/// The final bool passes whether the event is timed; the End methods close a timed event that
	/// was started with true.
	/// </summary>
	public void ActivitiesNumberCountNotWithPara (string pEvent)
	{	

		Debug.Log("TallenorAdRewardController" + " -> " + "ActivitiesNumberCountNotWithPara");
		analyticsService?.LogEvent(pEvent, null, false);
	}
	
	public void ActivitiesTimeCountNotWithPara (string pEvent)
	{	
		Debug.Log("TallenorAdRewardController" + " -> " + "ActivitiesTimeCountNotWithPara");
		analyticsService?.LogEvent(pEvent, null, true);
	}
	
	public void EndActivitiesTimeCountNotWithPara (string pEvent)
	{	
		Debug.Log("TallenorAdRewardController" + " -> " + "EndActivitiesTimeCountNotWithPara");
		analyticsService?.EndLogEvent(pEvent, null);
	}
	
	public void ActivitiesNumberCount (string pEvent, Dictionary<string, string> pPara)
	{	
		Debug.Log("TallenorAdRewardController" + " -> " + "ActivitiesNumberCountWithPara");
		analyticsService?.LogEvent(pEvent, pPara, false);
	}
	
	public void ActivitiesTimeCount (string pEvent, Dictionary<string, string> pPara)
	{	
		Debug.Log("TallenorAdRewardController" + " -> " + "ActivitiesTimeCountWithPara");
		analyticsService?.LogEvent(pEvent, pPara, true);
	}
	
	public void EndActivitiesTimeCount (string pEvent, Dictionary<string, string> pPara)
	{	
		Debug.Log("TallenorAdRewardController" + " -> " + "EndActivitiesTimeCountWithPara");
		analyticsService?.EndLogEvent(pEvent, pPara);
	}

	/// <summary>
	/// Logs an untimed event and a timed one, waits two seconds, then ends the timed event with its
	/// own parameters.
	/// </summary>
	IEnumerator analyticsEventsTestCoro(IPsdkAnalytics analyticsService)
	{
		//no timed events
		analyticsService.LogEvent("firstNoneTimedEvent", new Dictionary<string, string>()
		                         {	{ "firstParam", "firstValue" },
			{ "secondParam", "secondValue" } }, 
		                         	false); //logged first time
		
		//timed events
		analyticsService.LogEvent("timedEvent", new Dictionary<string, string>()
		                         {	{ "waiting", "2 seconds" },
			{ "secondParam", "secondValue"} }, 
		                         	true); // log event value
		
		
		yield return new WaitForSeconds(2);
		
		analyticsService.EndLogEvent("timedEvent", new Dictionary<string, string>()
		                             {	{ "waited", "2 seconds" },
			{ "secondParam", "secondValue"} });
	}
	#endregion

	#region Function Class Accessibility
    
	/// <summary>
	/// Both branches set mResultNotified, so PlayRewardVideo's second wait ends on the frame after
	/// this runs.
	/// </summary>
	public void OnRewardedVideoClosedWithResult (bool shouldReward)
	{
		Debug.Log ("ContinuePanel.OnRewardedVideoClosedWithResult " + shouldReward);
		mIsAdsClosed = true;
		
		Debug.Log ("DemoRewardedAds::adDidClose !");
		
		if (shouldReward)
		{
			mResultNotified = true;
			mShouldReward = true;
			
			Debug.Log ("DemoRewardedAds::adShouldReward !");
			
		}
		else
		{
			mResultNotified = true;
			mShouldReward = false;
			
			Debug.Log ("DemoRewardedAds::adShouldNotReward !");
		}
	}
	
	private void Show ()
	{
		if (_rewardedAdsService == null)
		{
			_rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService();
		}
		
		if (_rewardedAdsService == null)
		{
			Debug.Log ("Null --- rewardedAds service");
			return;
		}
		
		
		Debug.Log ("1) Is Rewarded Ad playing before show : " + _rewardedAdsService.IsAdPlaying());
		
		if (_rewardedAdsService.IsAdReady ())
		{
			Debug.Log ("Show Rewarded Ad");
			// The flags are cleared here, just before ShowAd, so the waits in PlayRewardVideo
			// track only this video.
			ResetAdsStatus();
			
			// When ShowAd fails, no close event follows, so the video is closed here without reward.
			if (!_rewardedAdsService.ShowAd ())
			{
				OnRewardedVideoClosedWithResult (false);
				return;
			}
			
			Debug.Log ("2) Is Rewarded Ad playing after show : " + _rewardedAdsService.IsAdPlaying ());
		}
		else
		{
			// In this branch no flags are set and no close event is triggered.
			Debug.Log ("RewardedAd  not ready !!");
		}
	}
	
	private void adIsReady ()
	{
		Debug.Log ("DemoRewardedAds::adIsReady !");
	}
	
	private void adIsNotReady ()
	{
		Debug.Log ("DemoRewardedAds::adIsNotReady !");
	}
	
	private void adWillShow ()
	{
		Debug.Log ("DemoRewardedAds::adWillShow !");
	}
	
	/// <summary>
	/// These three handlers split the work of OnRewardedVideoClosedWithResult into separate close
	/// and result steps on the same flags.
	/// </summary>
	private void adDidClose ()
	{
		mIsAdsClosed = true;
		
		Debug.Log ("DemoRewardedAds::adDidClose !");
	}
	
	private void adShouldReward ()
	{
		mResultNotified = true;
		mShouldReward = true;
		
		Debug.Log ("DemoRewardedAds::adShouldReward !");
	}
	
	private void adShouldNotReward ()
	{
		mResultNotified = true;
		
		mShouldReward = false;
		
		Debug.Log ("DemoRewardedAds::adShouldNotReward !");
	}

	private IPsdkRewardedAds _rewardedAdsService;
	private IPsdkAppShelf _appShelf;
	private IPsdkLocationManagerService _locationManager;
	private IPsdkAnalytics analyticsService;
	private IPsdkAppsFlyer appFlyerService;
	private GameMainController mGameMainController;
	
	/// <summary>
	/// Resets the ads status.
	/// </summary>
	private void ResetAdsStatus ()
	{
		mResultNotified = false;
		mIsAdsClosed = false;
		mShouldReward = false;
	}
	#endregion

	#region Function App Shelf
	public void AppShelfClose ()
	{
		Debug.LogWarning ("Close app shelf");
		
		if (_appShelf != null)
		{
			_appShelf.Close ();
		}
		else
		{
			Debug.LogError ("app shelf ==== null");
		}
	}
	
	public void AppShelfShow (string pLocation = "moreApps")
	{
		if (_appShelf == null)
		{
			_appShelf = PSDKMgr.Instance.GetAppShelf ();
		}
		
		if (_appShelf == null)
		{
			Debug.LogError ("app shelf ----- null");
			return;
		}
		
		if (_appShelf.IsLocationReady (pLocation))
		{
			Debug.LogWarning("show app shelf !!!");
			_appShelf.Show (pLocation);
		}
		else
		{
			Debug.LogWarning ("AppShelf pLocation " + pLocation  + "not ready !!!");
		}
	}

	/// <summary>
	/// Returns true only when the location manager reports LOCATION_MGR_LOADED for this call's
	/// Show; any other status is logged and gives false.
	/// </summary>
	public bool InterstitialShow (string pLocation = "interstitial")
	{
		if (_locationManager == null)
		{
			_locationManager = PSDKMgr.Instance.GetLocationManagerService();
		}

		if (_locationManager == null)
		{
			Debug.LogError ("location manager ----- null");
            return false;
		}
		
		if (_locationManager.Show (pLocation) == LocationMgrStatus.LOCATION_MGR_LOADED)
		{
			return true;
		}
		
		Debug.LogWarning ("Interstitial pLocation " + pLocation  + " not ready !!!");
        return false;
	}

	/// <summary>
	/// Unlike InterstitialShow, this discards the returned status.
	/// </summary>
	public void Show(string location)
	{
		if (_locationManager == null)
		{
			_locationManager = PSDKMgr.Instance.GetLocationManagerService();
		}
		_locationManager.Show(location);
	}
	
	public void Close ()
	{
		// Fetches the app shelf on each call instead of using the stored _appShelf.
		IPsdkAppShelf appShelf = PSDKMgr.Instance.GetAppShelf ();
		
		appShelf.Close ();
	}
	
	public bool AppShelfLocationIsReady (string pLocation = "moreApps")
	{
		if (_appShelf == null)
		{
			_appShelf = PSDKMgr.Instance.GetAppShelf ();
		}
		
		if (_appShelf == null)
		{

			Debug.LogError("Null -- appShelf");
			return false;
		}
		
		Debug.Log ("AppShelf::IsLocationReady:" + pLocation);
		return  _appShelf.IsLocationReady(pLocation);
	}
	
	//Instanly called when Location is loaded
	public void OnLocationLoaded(string location)
	{
		Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationLoaded " + location);
		
		// Only the sessionStart and moreApps locations change flags; any other location is only
		// logged.
		if ("sessionStart" == location)
		{
			IsSessionStartLocationSucceed = true;
		}

		if ("moreApps" == location)
		{
			IsAppShelfLocationSucceed = true;
		}
	}
	
	//instanly called when location fails to load
	public void OnLocationFailed(string location, string message)
	{
		Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationFailed " + location + ", msg:" + message);

		if ("sessionStart" == location)
		{
			IsSessionStartLocationSucceed = false;
		}

		if ("moreApps" == location)
		{
			IsAppShelfLocationSucceed = false;
		}

        // A failed interstitial also sets mInterstitialEnd, so anything waiting on it stops as it
        // would after a close.
        if ("interstitial" == location)
        {
			mInterstitialEnd = true;
        }
	}
	
	bool _logMgrVisible = false;
	
	//called instently afte, irt eys to show the Location
	public void OnShown(string location)
	{
		_logMgrVisible = true;
		Debug.Log("AppShelf : UnityLocationMgrDelegate::OnShown " + location);
	}
	
	//Called at the end of show - when AppShelf is closed
	public bool mInterstitialEnd = false;
    /// <summary>
    /// For an interstitial closed at Time.time 120, mInterstitialsFinishedTime becomes 180, 60
    /// seconds later.
    /// </summary>
    public void OnClosed(string location)
	{
		_logMgrVisible = false;
		Debug.Log("AppShelf : UnityLocationMgrDelegate::OnClosed " + location);

        if ("interstitial" == location)
        {
			mInterstitialEnd = true;
			GameData.SharedData.mInterstitialsFinishedTime = Time.time + 60;
        }

		// Turns input back on for every UICamera, undoing what showSessionStartCoro turned off
		// when the popup showed.
		if ("sessionStart" == location)
		{
			UICamera[] array = FindObjectsOfType<UICamera>();
			
			foreach (UICamera camera in array)
			{
				camera.useTouch = true;
				camera.useMouse = true;
			}
		}
	}
	
	public void OnConfigurationLoaded()
	{
		Debug.Log("AppShelf : UnityLocationMgrDelegate::OnConfigurationLoaded ");
	}
	
	#endregion

	#region Show Pop Up Banner
	    
	private List<Action> _finishDelegates = new List<Action> ();
	
	/// <summary>
	/// Each call starts a coroutine; only the first runs the popup attempt, and the others only
	/// queue their delegate.
	/// </summary>
	public void showPopUp (Action finishDelegate = null)
	{
		StartCoroutine (showSessionStartCoro (finishDelegate));
	}
	
	private bool _showSessionStartCoroInProgress = false ;
	private IEnumerator showSessionStartCoro (Action finishDelegate)
	{
		
		// Every delegate is queued; calls made while a popup attempt is running add only their
		// delegate. Queued delegates run when that attempt finishes.
		if (finishDelegate != null)
		{
			_finishDelegates.Add(finishDelegate);
		}
		if (_showSessionStartCoroInProgress)
		{
			yield break;
		}

        _showSessionStartCoroInProgress = true;

		yield return new WaitForEndOfFrame ();
		
		string location = "sessionStart";
		
		IPsdkLocationManagerService manager = PSDKMgr.Instance.GetLocationManagerService ();
		
		// The budget drops by 0.5 per failed attempt, so 35 allows at most 70 retries; each retry
		// also waits for the request and half a second, so the real time exceeds 35 seconds.
		float timeout = 35;
		LocationMgrStatus status;
		// Show is evaluated before the budget check, so one more attempt happens after the budget
		// reaches 0.
		while (((status = manager.Show(location)) != LocationMgrStatus.LOCATION_MGR_LOADED) && timeout > 0)
		{
			Debug.Log ("sessionStart location not ready " + status.ToString ());
			
			// stupid hack: making unity put wifi back on from timeout
			const string request = "http://com.tabtale.connectionavailability.s3.amazonaws.com/TabTale-Test";
			WWW www = new WWW (request);
			yield return www;
			
			// A request error sets the budget to -1 and then -1.5, which ends the loop and skips
			// turning input off.
			if (www.error != null)
			{
				timeout = -1;
			}
			else
			{
				yield return new WaitForSeconds (.5f);
			}
			www.Dispose ();
			timeout -= .5f;
		}
		
		
		// Input is turned off only when Show loaded while budget remained; a success at exactly 0
		// leaves input on.
		if (timeout > 0)
		{
			// The loaded flag is cleared once the session-start location has been shown.
			IsSessionStartLocationSucceed = false;
			
			// Find all UICamera
			UICamera[] cams = FindObjectsOfType<UICamera>();
			foreach (UICamera cam in cams)
			{
				cam.useTouch = false;
				cam.useMouse = false;
			}
		}
		
		// Queued delegates run whether or not the popup was shown.
		foreach (Action act in _finishDelegates)
		{
			act();
		}
		
		_finishDelegates.Clear();
		
		// Cleared last, so a call made while the delegates are running only queues its delegate
		// and does not start a new attempt.
		_showSessionStartCoroInProgress = false;

	}
	#endregion

	void onPsdkResumeEvent(AppLifeCycleResumeState rs)
	{
		Debug.Log ("PSDK resumed with state: " + rs);
		// AppIsReady is called on every resume, whatever the resume state.
		PSDKMgr.Instance.AppIsReady ();

		// The session-start popup is requested only after a return from background or a restart
		// after a kill, and only while ads have not been removed.
		if (rs == AppLifeCycleResumeState.BG || rs == AppLifeCycleResumeState.KILLED)
		{
			if (!GameData.SharedData.AdsIsRemoved)
			{
				showPopUp ();
			}
		}
		
	}
}
