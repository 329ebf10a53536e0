/*
 * Drives the game's scenes through the test host and checks scene switching, button looks, the
 * music switch, the store entry with its parental gate, the lock mask on the dress scene, the back
 * key and character audio. Most tests start the game, click buttons by id, run the host for a
 * number of seconds, and then read Application.loadedLevelName or the captured console log.
 */
using System;
using System.IO;
using System.Linq;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SceneTests : GameTest
{
	private static GameUISpriteIDButton Button(GameButtonId pButtonId)
	{
		// Takes the last matching button found, so when buttons from more than one scene exist at
		// once the choice follows the order FindObjectsOfType returns.
		return Object.FindObjectsOfType<GameUISpriteIDButton>().Last(b => b.buttonId == pButtonId);
	}

	[Fact]
	public void TheStartTurnsTypedClicksIntoLevels()
	{
		// Host.Main reads commands from standard input; each "click" line presses a button, and
		// every level load writes a "Level:" line.
		Console.SetIn(new StringReader("click Common_Map\nclick Common_Home\n"));
		Host.Main(new string[0]);
		Assert.Equal(new[] { "Level: Main", "Level: Map", "Level: Main" }, mLog.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("Level:")));
	}

	[Fact]
	public void StartKeepsTheControllerAndStartsTheNamedScene()
	{
		GameMainController controller = StartGame(GameSceneId.Map);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(GameMainController.SharedController == controller && controller.SceneSwitchTransitionFinished);
		Assert.True(TallenorAdRewardController.SharedController.IsAppShelfLocationSucceed);
		Assert.Equal(GameSceneId.Map, Find<GameCommonSceneManager>().SceneId);
		// Entering a scene starts a timed analytics event named after it.
		Assert.Equal(1, Count("LogEvent Map timed"));
	}

	[Fact]
	public void ButtonsShowTheirPressedLookAndEndTheSceneOnClick()
	{
		StartGame();
		GameObject map = Button(GameButtonId.Common_Map).gameObject;
		map.SendMessage("OnPress", true);
		Assert.Equal("Common_Map_pressed", map.GetComponent<UISprite>().spriteName);
		map.SendMessage("OnPress", false);
		Assert.Equal("Common_Map_normal", map.GetComponent<UISprite>().spriteName);
		map.SendMessage("OnClick");
		// The click ends the Main scene's timed event right away, before the switch runs.
		Assert.Equal(1, Count("EndLogEvent Main"));
		Host.Run(3f);
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void MusicSwitchTurnsMusicAndCharacterAudioOff()
	{
		StartGame();
		Host.Click(GameButtonId.Common_Music);
		Assert.False(TallenorGlobalDefs.Settings_MusicIsOn || GameMainController.SharedController.MusicIsOn);
		Assert.Equal("music_off", Find<GameUISwitchSpriteIDButton>().GetComponent<UISprite>().spriteName);
		GameCommonSceneManager scene = Find<GameCommonSceneManager>();
		scene.PlayAudio(new TallenorRoleIdleAnimAudioData { AudioResourceName = "idle" });
		// With music off, PlayAudio creates no audio source.
		Assert.True(scene.audio == null);
		Host.Click(GameButtonId.Common_Music);
		Assert.True(TallenorGlobalDefs.Settings_MusicIsOn);
	}

	[Fact]
	public void StoreButtonPassesTheGateAndUpdatesProductInfosOnce()
	{
		GameMainController controller = StartGame(GameSceneId.Map);
		Host.Click(GameButtonId.Common_Store);
		Host.Run(3f);
		Assert.Equal("Store", Application.loadedLevelName);
		Assert.Equal(GameSceneId.Map, controller.EnterStoreFromScene);
		Host.Click(GameButtonId.Common_Home);
		Host.Run(3f);
		Host.Click(GameButtonId.Common_Store);
		Host.Run(3f);
		Assert.Equal("Store", Application.loadedLevelName);
		Assert.Equal(GameSceneId.Main, controller.EnterStoreFromScene);
		// The gate is asked on each store entry, while product infos are fetched only on the
		// first.
		Assert.Equal(2, Count("parental gate passed"));
		Assert.Equal(1, Count("NativeStore: product infos"));
	}

	[Fact]
	public void LockedDressGetsOneMaskAfterTheTransitionWhoseButtonsLeave()
	{
		GameMainController controller = Host.Start();
		controller.WillSwitchNextScene(GameSceneId.Dress);
		while (Application.loadedLevelName != "Dress")
		{
			Engine.Frame();
		}
		Engine.Frame();
		// One frame after Dress has loaded, the transition is still running and no lock mask
		// exists yet; after it finishes, exactly one mask appears.
		Assert.False(controller.SceneSwitchTransitionFinished);
		Assert.Null(Find<GameSceneLockMask>());
		Host.Run(3f);
		Assert.Single(Object.FindObjectsOfType<GameSceneLockMask>());
		Host.Click(GameButtonId.Common_Home);
		Host.Run(3f);
		// Home leaves the level at Dress.
		Assert.Equal("Dress", Application.loadedLevelName);
		Host.Click(GameButtonId.Common_Store);
		// The Store click removes the mask at once, before the switch runs.
		Assert.Null(Find<GameSceneLockMask>());
		Host.Run(3f);
		Assert.Equal("Store", Application.loadedLevelName);
		Assert.Equal(GameSceneId.Dress, controller.EnterStoreFromScene);
		Assert.Equal(1, Count("Resources.UnloadUnusedAssets"));
		// Resets the engine and enters Dress again to check that Map is reachable from Dress.
		Engine.Reset();
		StartGame(GameSceneId.Dress);
		Host.Click(GameButtonId.Common_Map);
		Host.Run(3f);
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void BackKeyGoesToThePsdkThenTheMaskElseIsNotHandled()
	{
		StartGame(GameSceneId.Dress);
		// The back key is read only on Android.
		Application.platform = RuntimePlatform.Android;
		TallenorAdRewardController.SharedController.AppShelfShow();
		Engine.KeyDown(KeyCode.Escape);
		Engine.Frame();
		// The first Escape goes to the open app shelf and closes it; the second reaches the
		// processing lock mask and leads to Map.
		Assert.Equal(1, Count("OnClosed moreApps"));
		Assert.True(Find<GameSceneLockMask>().SceneLockMaskIsProcessing);
		Engine.KeyDown(KeyCode.Escape);
		Host.Run(3f);
		Assert.Equal("Map", Application.loadedLevelName);
		// In Map no back handler remains, so the event is reported as not handled.
		Assert.False(Find<GameCommonSceneManager>().ProcessBackEvent());
	}

	[Fact]
	public void CharacterAudioKeepsOneClipAndStopsOnlyTheNamedOne()
	{
		ResourceFile("test_idle.wav");
		ResourceFile("test_talk.wav");
		GameCommonSceneManager scene = new GameObject().AddComponent<GameCommonSceneManager>();
		TallenorRoleIdleAnimAudioData idle = new TallenorRoleIdleAnimAudioData { AudioResourceName = "test_idle", AudioIsLoop = true };
		TallenorRoleIdleAnimAudioData talk = new TallenorRoleIdleAnimAudioData { AudioResourceName = "test_talk" };
		scene.PlayAudio(idle);
		AudioClip idleClip = scene.audio.clip;
		Assert.True(idleClip.name == "test_idle" && scene.audio.loop && scene.audio.isPlaying && !scene.audio.playOnAwake);
		scene.PlayAudio(talk);
		// Playing a new clip unloads the old one, so the destroyed clip compares equal to null.
		Assert.True(idleClip == null);
		Assert.Equal("test_talk", scene.audio.clip.name);
		Assert.False(scene.audio.loop);
		scene.StopAudio(idle);
		// Stopping a clip that is not the current one leaves the playing clip alone.
		Assert.True(scene.audio.isPlaying);
		AudioClip talkClip = scene.audio.clip;
		scene.StopAudio(talk);
		Assert.True(!scene.audio.isPlaying && talkClip == null && scene.audio.clip == null);
		// An empty resource name plays nothing.
		scene.PlayAudio(new TallenorRoleIdleAnimAudioData { AudioResourceName = "" });
		Assert.False(scene.audio.isPlaying);
	}
}
