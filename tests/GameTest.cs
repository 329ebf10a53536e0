using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a new engine, PSDK, store and game state, with the console captured in mLog.</summary>
public abstract class GameTest
{
	protected StringWriter mLog = new StringWriter();

	protected GameTest()
	{
		Engine.Reset();
		PSDKMgr.Instance = new PSDKMgr();
		PsdkSingleton<PsdkEventSystem>.Instance = new PsdkEventSystem();
		NativeStore.PaymentsSupported = NativeStore.ParentalGatePasses = true;
		NativeStore.PurchasePaidForTest = false;
		NativeStore.RestoredIdsForTest = new string[0];
		TallenorGlobalDefs.Settings_MusicIsOn = true;
		Application.platform = RuntimePlatform.LinuxPlayer;
		typeof(GameData).GetField("mSharedData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(GamePluginManager).GetField("mShareManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Console.SetOut(mLog);
	}

	/// <summary>Starts the game as the example does and runs until pFirstScene has loaded.</summary>
	protected static GameMainController StartGame(GameSceneId pFirstScene = GameSceneId.Main)
	{
		GameMainController controller = Host.Start();
		controller.WillSwitchNextScene(pFirstScene);
		Host.Run(3f);
		return controller;
	}

	protected static T Find<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	protected int Count(string pText)
	{
		return mLog.ToString().Split(pText).Length - 1;
	}

	/// <summary>An empty placeholder asset in the output Resources folder.</summary>
	protected static void ResourceFile(string pFileName)
	{
		File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", pFileName), new byte[0]);
	}
}
