/*
 * Exercises the ad and reward layer against the game's test host: rewarded videos, the unlock of
 * dress icons they pay for, analytics events, the more-apps shelf, interstitials, the
 * session-start popup on resume, the ad index and image downloads, and the slider that drives a
 * scroll view. Each test gets the fresh engine, store and game state that GameTest builds, and a
 * temporary folder that Dispose deletes with everything in it. Most checks read the captured
 * console in mLog, for example by counting lines such as "OnShown moreApps". Tests that need
 * scenes or the ad service ready call StartGame first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RenreRia.DressOrganization;
using RenreRia.EmbeddedAdvertising;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class AdTests : GameTest, IDisposable
{
	private TallenorAdRewardController mAds;
	/// <summary>
	/// A new temporary directory per test instance; FileUrl writes into it and
	/// AdImageIsCachedByNameAndVersion puts the image cache under it.
	/// </summary>
	private string mFolder = Directory.CreateTempSubdirectory().FullName;

	public AdTests()
	{
		// Read once in the constructor, after GameTest's constructor has reset the engine, so each
		// test works on the shared controller of its own fresh engine.
		mAds = TallenorAdRewardController.SharedController;
	}

	public void Dispose()
	{
		Directory.Delete(mFolder, true);
	}

	[Fact]
	public void RewardedVideoMutesMusicWhilePlayingAndRewards()
	{
		StartGame();
		bool? rewarded = null;
		// Music must already be off before any frame runs, and it comes back on only after the
		// video has finished and granted the reward.
		mAds.StartCoroutine(mAds.PlayRewardVideo(r => rewarded = r));
		Assert.False(TallenorGlobalDefs.Settings_MusicIsOn);
		Host.Run(1f);
		Assert.True(rewarded == true && TallenorGlobalDefs.Settings_MusicIsOn);
	}

	[Fact]
	public void RewardedVideoFailsWhenNotReadyOrSkippedAndIgnoresACallWhilePlaying()
	{
		List<bool> results = new List<bool>();
		// Before StartGame the video is not ready, so the callback gets false at once, without the
		// host running a frame.
		mAds.StartCoroutine(mAds.PlayRewardVideo(results.Add));
		Assert.Equal(new[] { false }, results);
		StartGame();
		PSDKMgr.Instance.RewardedAdSkippedForTest = true;
		mAds.StartCoroutine(mAds.PlayRewardVideo(results.Add));
		// The second call arrives while the first, skipped video is still playing and is ignored,
		// so two calls add only one false.
		mAds.StartCoroutine(mAds.PlayRewardVideo(results.Add));
		Host.Run(1f);
		Assert.Equal(new[] { false, false }, results);
		PSDKMgr.Instance.ShowAdFailsForTest = true;
		mAds.StartCoroutine(mAds.PlayRewardVideo(results.Add));
		Host.Run(1f);
		Assert.Equal(new[] { false, false, false }, results);
		// Neither the skipped video nor the failed one may leave the music muted.
		Assert.True(TallenorGlobalDefs.Settings_MusicIsOn);
	}

	/// <summary>
	/// Builds a dress icon button under pGrid whose item data carries the locked flag; the button
	/// itself starts unlocked unless a test sets Locked.
	/// </summary>
	private static GameUIDressIconSpriteButton Icon(GameObject pGrid, bool pIsLocked = true)
	{
		GameObject icon = new GameObject("icon");
		icon.transform.parent = pGrid.transform;
		TallenorDressStyleCategoryItemData item = new TallenorDressStyleCategoryItemData();
		item.StyleItemInfo.modelItem.isLocked = pIsLocked;
		GameUIDressIconSpriteButton button = icon.AddComponent<GameUIDressIconSpriteButton>();
		button.ItemData = item;
		return button;
	}

	private static GameObject EffectPrefab()
	{
		GameObject effect = new GameObject("effect");
		effect.AddComponent<ParticleSystem>();
		// Registered under the name "effect" so the engine can instantiate it later.
		Engine.AddPrefab(effect.name, effect);
		return effect;
	}

	[Fact]
	public void RewardUnlocksTheDressIconAndPlaysItsEffectForTwoSeconds()
	{
		StartGame();
		GameObject grid = new GameObject("grid");
		grid.AddComponent<UIGrid>();
		GameUIDressIconSpriteButton first = Icon(grid);
		GameUIDressIconSpriteButton second = Icon(grid);
		// Its item data is unlocked while its button is set to locked, so after the reward the
		// grid's icons have evidently been refreshed from their item data: this one unlocks, and
		// second stays locked because its item still is.
		GameUIDressIconSpriteButton free = Icon(grid, false);
		free.Locked = true;
		new GameObject().AddComponent<GameUnlockStyleItemController>().ShowRewardAdsUnlockItem(first, EffectPrefab());
		Host.Run(1f);
		Assert.True(!first.Locked && second.Locked && !free.Locked);
		Assert.True(TallenorDressController.SharedController.IsRewardUnlockDressItem(((TallenorDressStyleCategoryItemData)first.ItemData).StyleItemInfo.modelItem));
		// After 1 second the effect is a playing child of the unlocked icon; at 2.5 seconds it is
		// gone, which bounds its lifetime at about two seconds.
		Assert.True(first.GetComponentInChildren<ParticleSystem>().isPlaying);
		Host.Run(1.5f);
		Assert.Null(first.GetComponentInChildren<ParticleSystem>());
	}

	[Fact]
	public void SkippedVideoOrMissingIconLeavesTheIconLocked()
	{
		StartGame();
		PSDKMgr.Instance.RewardedAdSkippedForTest = true;
		GameObject grid = new GameObject("grid");
		grid.AddComponent<UIGrid>();
		GameUIDressIconSpriteButton icon = Icon(grid);
		GameUnlockStyleItemController controller = new GameObject().AddComponent<GameUnlockStyleItemController>();
		controller.ShowRewardAdsUnlockItem(icon, EffectPrefab());
		// A null icon must be ignored without throwing.
		controller.ShowRewardAdsUnlockItem(null, EffectPrefab());
		Host.Run(3f);
		Assert.True(icon.Locked);
		Assert.Null(icon.GetComponentInChildren<ParticleSystem>());
	}

	[Fact]
	public void ActivitiesReachThePsdkAnalytics()
	{
		mAds.InitAdReward();
		Dictionary<string, string> parameters = new Dictionary<string, string> { { "item", "hat" } };
		mAds.ActivitiesNumberCountNotWithPara("a1");
		mAds.ActivitiesTimeCountNotWithPara("a2");
		mAds.EndActivitiesTimeCountNotWithPara("a2");
		mAds.ActivitiesNumberCount("a3", parameters);
		mAds.ActivitiesTimeCount("a4", parameters);
		mAds.EndActivitiesTimeCount("a4", parameters);
		// Calls without parameters log their event followed by a newline, "timed" marks the
		// time-count starts, and calls with parameters append each pair as "[key, value]".
		foreach (string line in new[] { "LogEvent a1 \n", "LogEvent a2 timed \n", "EndLogEvent a2 \n", "LogEvent a3 [item, hat]", "LogEvent a4 timed [item, hat]", "EndLogEvent a4 [item, hat]" })
		{
			Assert.Contains("PSDK analytics: " + line.Replace("\n", Environment.NewLine), mLog.ToString());
		}
	}

	[Fact]
	public void MoreAppsShelfIsReadyAfterInitAndShowsAndCloses()
	{
		Assert.False(mAds.AppShelfLocationIsReady());
		mAds.InitAdReward();
		Assert.True(mAds.AppShelfLocationIsReady());
		mAds.AppShelfShow();
		mAds.AppShelfClose();
		mAds.AppShelfShow();
		// Close also closes an open shelf, so two shows lead to two OnClosed lines.
		mAds.Close();
		Assert.Equal(2, Count("OnShown moreApps"));
		Assert.Equal(2, Count("OnClosed moreApps"));
	}

	[Fact]
	public void InterstitialEndsOnCloseOrOnAFailedLoad()
	{
		// Returns false until InitAdReward has run.
		Assert.False(mAds.InterstitialShow());
		mAds.InitAdReward();
		Assert.True(mAds.InterstitialShow());
		Assert.False(mAds.mInterstitialEnd);
		Engine.Frame();
		Assert.True(mAds.mInterstitialEnd);
		// After the interstitial ends, the next one is held off until 60 seconds past the current
		// time.
		Assert.Equal(Time.time + 60, GameData.SharedData.mInterstitialsFinishedTime);
		mAds.mInterstitialEnd = false;
		// A failed load at the interstitial location also ends it, as a close does.
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent("interstitial", "no fill");
		Assert.True(mAds.mInterstitialEnd);
	}

	[Fact]
	public void ResumeFromBackgroundShowsSessionStartWithTouchOffUntilItCloses()
	{
		StartGame();
		bool finished = false;
		// Only a resume from the background arms the sessionStart popup.
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent(AppLifeCycleResumeState.BG);
		mAds.showPopUp(() => finished = true);
		Engine.Frame();
		UICamera uiCamera = Find<UICamera>();
		// The callback has run, but touch and mouse input stay off for the frame the popup is
		// showing and come back on the next frame.
		Assert.True(finished && !uiCamera.useTouch && !uiCamera.useMouse);
		Engine.Frame();
		Assert.True(uiCamera.useTouch && uiCamera.useMouse);
		finished = false;
		// Without a new resume, the callback still runs after one frame.
		mAds.showPopUp(() => finished = true);
		Engine.Frame();
		Assert.True(finished);
	}

	[Fact]
	public void OtherResumeStatesOrRemovedAdsShowNothing()
	{
		GameMainController controller = StartGame();
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent(AppLifeCycleResumeState.NONE);
		// Restoring the full version removes ads, so even the KILLED resume that follows shows no
		// sessionStart popup.
		NativeStore.RestoredIdsForTest = new[] { GameData.FullVersionBundleId };
		controller.StartCoroutine(GamePluginManager.ShareManager.StoreKitRestore());
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent(AppLifeCycleResumeState.KILLED);
		Host.Run(1f);
		Assert.Equal(0, Count("OnShown sessionStart"));
	}

	/// <summary>
	/// Runs the download coroutine for one frame on a throwaway behaviour, asserts that the
	/// callback fired, and returns its result, which may be null.
	/// </summary>
	private static T Download<T>(Func<Action<T>, IEnumerator> pDownload) where T : class
	{
		T result = null;
		bool called = false;
		new GameObject().AddComponent<MonoBehaviour>().StartCoroutine(pDownload(r => { result = r; called = true; }));
		Engine.Frame();
		Assert.True(called);
		return result;
	}

	private string FileUrl(string pName, string pText)
	{
		string path = Path.Combine(mFolder, pName);
		File.WriteAllText(path, pText);
		return "file://" + path;
	}

	[Fact]
	public void AdIndexDownloadsFromAUrl()
	{
		string url = FileUrl("index.json", "{\"ads\":[{\"image\":\"http://127.0.0.1/banner.png\",\"version\":3,\"link\":\"http://127.0.0.1/app\"}]}");
		TallenorAdIndexData index = Download<TallenorAdIndexData>(a => new TallenorAdDownloadManager().DownloadIndexData(url, a));
		Assert.Equal("http://127.0.0.1/banner.png", index.Ads[0].ImageUrl);
		Assert.Equal(3, index.Ads[0].ImageVersion);
		Assert.Equal("http://127.0.0.1/app", index.Ads[0].Link);
	}

	[Fact]
	public void AdIndexIsNullOnAFailedFetchBadJsonOrAMissingField()
	{
		// A missing file, truncated JSON and an entry without "link" each give null instead of a
		// partly filled index.
		foreach (string url in new[] { "file:///nonexistent/index.json", FileUrl("bad.json", "{\"ads\":["), FileUrl("partial.json", "{\"ads\":[{\"image\":\"a.png\",\"version\":1}]}") })
		{
			Assert.Null(Download<TallenorAdIndexData>(a => new TallenorAdDownloadManager().DownloadIndexData(url, a)));
		}
	}

	[Fact]
	public void AdImageIsCachedByNameAndVersion()
	{
		string url = FileUrl("banner.png", "png");
		Application.temporaryCachePath = Directory.CreateDirectory(Path.Combine(mFolder, "cache")).FullName;
		// The cache name is the file name plus "_" plus the version, so banner.png at version 3
		// becomes banner_3.png.
		string cached = Path.Combine(Application.temporaryCachePath, "banner_3.png");
		Assert.NotNull(Download<Texture2D>(a => new TallenorAdDownloadManager().DownloadImage(url, 3, a)));
		Assert.Equal("png", File.ReadAllText(cached));
		File.Delete(new Uri(url).LocalPath);
		// With the source deleted, version 3 still loads from the cache; version 4 has no cache
		// entry, so it fails and writes no file.
		Assert.NotNull(Download<Texture2D>(a => new TallenorAdDownloadManager().DownloadImage(url, 3, a)));
		Assert.Null(Download<Texture2D>(a => new TallenorAdDownloadManager().DownloadImage(url, 4, a)));
		Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "banner_4.png")));
	}

	[Fact]
	public void SliderDragScrollsOrMovesTheHandleWithinItsTrack()
	{
		GameObject handle = new GameObject("handle");
		GameSliderDrag drag = handle.AddComponent<GameSliderDrag>();
		drag.mSlider = new GameObject().AddComponent<UISlider>();
		drag.mScrollView = new GameObject().AddComponent<UIScrollView>();
		Engine.Frame();
		// A mostly vertical drag scrolls the view and leaves the slider at 0.
		handle.SendMessage("OnDrag", new Vector2(10f, 30f));
		Assert.Equal(0.1f, drag.mScrollView.transform.localPosition.y, 5);
		Assert.Equal(0f, drag.mSlider.value);
		handle.SendMessage("OnDrag", new Vector2(100f, 0f));
		Assert.Equal(150f, handle.transform.localPosition.x, 3);
		// The expected values place the track from x 12 (value 0) to x 292 (value 1), 280 units
		// long, so a handle at x 150 gives (150 − 12) / 280 = 138/280.
		Assert.Equal(138f / 280f, drag.mSlider.value, 5);
		handle.SendMessage("OnDrag", new Vector2(1000f, 0f));
		// Drags past the end clamp the handle at 292 and the value at 1.
		handle.SendMessage("OnDrag", new Vector2(1000f, 0f));
		Assert.Equal(292f, handle.transform.localPosition.x);
		Assert.Equal(1f, drag.mSlider.value);
		// Setting the value moves the handle back: 12 + 0.5 × 280 = 152.
		drag.mSlider.value = 0.5f;
		Assert.Equal(152f, handle.transform.localPosition.x);
	}
}
