// Stand-in for the TabTale PSDK (ad and analytics service): fetches no ads. Its locations load at Setup;
// what it shows closes on a later frame, or at once on the back key. Analytics are printed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public enum LocationMgrStatus
	{
		LOCATION_MGR_LOADED,
		LOCATION_MGR_NOT_LOADED
	}

	public enum AppLifeCycleResumeState
	{
		NONE,
		BG,
		KILLED
	}

	public interface IPsdkRewardedAds
	{
		bool IsAdReady();
		bool IsAdPlaying();
		bool ShowAd();
	}

	public interface IPsdkAppShelf
	{
		void Show(string pLocation);
		void Close();
		bool IsLocationReady(string pLocation);
	}

	public interface IPsdkLocationManagerService
	{
		LocationMgrStatus Show(string pLocation);
	}

	public interface IPsdkAnalytics
	{
		void LogEvent(string pEvent, Dictionary<string, string> pParams, bool pTimed);
		void EndLogEvent(string pEvent, Dictionary<string, string> pParams);
	}

	public interface IPsdkAppsFlyer
	{
	}

	public interface IPsdkAppLifeCycleManager
	{
		void SetConfigParams(long pSessionInterval, long pRestartInterval);
	}

	public class PsdkSingleton<T> where T : new()
	{
		public static T Instance = new T();
	}

	public class PsdkEventSystem
	{
		public Action onRewardedAdWillShowEvent, onRewardedAdIsNotReadyEvent, onRewardedAdIsReadyEvent, onConfigurationLoadedEvent;
		public Action<bool> onRewardedAdDidClosedWithResultEvent;
		public Action<string> onLocationLoadedEvent, onShownEvent, onClosedEvent;
		public Action<string, string> onLocationFailedEvent;
		public Action<AppLifeCycleResumeState> onResumeEvent;
	}

	public class PSDKMgr : IPsdkRewardedAds, IPsdkAppShelf, IPsdkLocationManagerService, IPsdkAnalytics, IPsdkAppsFlyer, IPsdkAppLifeCycleManager
	{
		public static PSDKMgr Instance = new PSDKMgr();
		/// <summary>Set by a test: the next rewarded ads close without reward.</summary>
		public bool RewardedAdSkippedForTest;
		/// <summary>Set by a test: ShowAd fails although an ad is ready.</summary>
		public bool ShowAdFailsForTest;
		private HashSet<string> mLoadedLocations = new HashSet<string>();
		private string mShowingLocation;
		private bool mAdPlaying;
		private MonoBehaviour mRunner;

		private static PsdkEventSystem Events { get { return PsdkSingleton<PsdkEventSystem>.Instance; } }

		public bool Setup(string pConfigJson, string pLanguage)
		{
			foreach (string location in new[] { "sessionStart", "moreApps", "interstitial" })
			{
				mLoadedLocations.Add(location);
				Events.onLocationLoadedEvent?.Invoke(location);
			}
			return true;
		}

		public void AppIsReady()
		{
		}

		/// <summary>Closes what shows and answers true; false when nothing shows.</summary>
		public bool OnBackPressed()
		{
			string location = mShowingLocation;
			Close();
			return location != null;
		}

		public IPsdkRewardedAds GetRewardedAdsService() { return this; }
		public IPsdkAppShelf GetAppShelf() { return this; }
		public IPsdkLocationManagerService GetLocationManagerService() { return this; }
		public IPsdkAppsFlyer GetAppsFlyerService() { return this; }
		public IPsdkAnalytics GetAnalyticsService(bool pEnabled) { return this; }
		public IPsdkAppLifeCycleManager GetAppLifecycleManager() { return this; }

		public bool IsAdReady()
		{
			return mLoadedLocations.Count > 0 && !mAdPlaying;
		}

		public bool IsAdPlaying()
		{
			return mAdPlaying;
		}

		public bool ShowAd()
		{
			if (!IsAdReady() || ShowAdFailsForTest)
			{
				return false;
			}
			mAdPlaying = true;
			Events.onRewardedAdWillShowEvent?.Invoke();
			Later(delegate
			{
				mAdPlaying = false;
				Events.onRewardedAdDidClosedWithResultEvent?.Invoke(!RewardedAdSkippedForTest);
			});
			return true;
		}

		public LocationMgrStatus Show(string pLocation)
		{
			if (!mLoadedLocations.Contains(pLocation))
			{
				return LocationMgrStatus.LOCATION_MGR_NOT_LOADED;
			}
			mShowingLocation = pLocation;
			Events.onShownEvent?.Invoke(pLocation);
			Later(Close);
			return LocationMgrStatus.LOCATION_MGR_LOADED;
		}

		void IPsdkAppShelf.Show(string pLocation)
		{
			Show(pLocation);
		}

		public void Close()
		{
			string location = mShowingLocation;
			mShowingLocation = null;
			if (location != null)
			{
				Events.onClosedEvent?.Invoke(location);
			}
		}

		public bool IsLocationReady(string pLocation)
		{
			return mLoadedLocations.Contains(pLocation);
		}

		public void LogEvent(string pEvent, Dictionary<string, string> pParams, bool pTimed)
		{
			Console.WriteLine("PSDK analytics: LogEvent " + pEvent + (pTimed ? " timed " : " ") + string.Join(",", pParams ?? new Dictionary<string, string>()));
		}

		public void EndLogEvent(string pEvent, Dictionary<string, string> pParams)
		{
			Console.WriteLine("PSDK analytics: EndLogEvent " + pEvent + " " + string.Join(",", pParams ?? new Dictionary<string, string>()));
		}

		public void SetConfigParams(long pSessionInterval, long pRestartInterval)
		{
		}

		private void Later(Action pAction)
		{
			if (mRunner == null)
			{
				GameObject runner = new GameObject("PSDK");
				UnityEngine.Object.DontDestroyOnLoad(runner);
				mRunner = runner.AddComponent<MonoBehaviour>();
			}
			mRunner.StartCoroutine(NextFrame(pAction));
		}

		private static IEnumerator NextFrame(Action pAction)
		{
			yield return null;
			pAction();
		}
	}
}
