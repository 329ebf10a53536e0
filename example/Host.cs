// The start: a console host that plays the engine's part. It builds each level's scene object when the
// game loads it, runs frames, and turns typed lines into clicks, the Escape key and PSDK resume events.
using System;
using System.Linq;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	/// <summary>pArgs[0], if given, names the first scene.</summary>
	public static void Main(string[] pArgs)
	{
		GameMainController controller = Start();
		if (pArgs.Length > 0)
		{
			controller.WillSwitchNextScene(Enum.Parse<GameSceneId>(pArgs[0]));
		}
		Run(3f);
		for (string line; (line = Console.ReadLine()) != null; Run(3f))
		{
			string[] words = line.Split(' ', 2);
			string argument = words.Length > 1 ? words[1] : "";
			try
			{
				switch (words[0])
				{
					case "click": Click(Enum.Parse<GameButtonId>(argument)); break;
					case "back": Engine.KeyDown(KeyCode.Escape); break;
					case "resume": PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent?.Invoke(Enum.Parse<AppLifeCycleResumeState>(argument)); break;
					case "store": NativeStore.PaymentsSupported = argument != "off"; break;
					case "gate": NativeStore.ParentalGatePasses = argument != "fail"; break;
					default: Console.WriteLine("Unknown line: " + line); break;
				}
			}
			catch (ArgumentException e)
			{
				Console.WriteLine(e.Message);
			}
		}
	}

	/// <summary>Puts the UICamera and the lock-mask prefab in place and creates the GameMainController.</summary>
	public static GameMainController Start()
	{
		Engine.onLoadLevel = BuildLevel;
		GameObject uiCamera = new GameObject("UICamera");
		uiCamera.AddComponent<UICamera>();
		Object.DontDestroyOnLoad(uiCamera);
		GameObject lockMask = new GameObject("common_scene_lock_mask");
		lockMask.AddComponent<GameSceneLockMask>();
		AddButton(lockMask, GameButtonId.Common_Map);
		AddButton(lockMask, GameButtonId.Common_Store);
		Engine.AddPrefab(lockMask.name, lockMask);
		return new GameObject("GameMainController").AddComponent<GameMainController>();
	}

	public static void Run(float pSeconds)
	{
		for (float end = Time.time + pSeconds; Time.time < end; )
		{
			Engine.Frame();
		}
		Console.WriteLine("Level: " + Application.loadedLevelName);
	}

	/// <summary>OnPress down, OnPress up and OnClick on the newest live button with pButtonId, unless every UICamera has touch off.</summary>
	public static void Click(GameButtonId pButtonId)
	{
		MonoBehaviour button = Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(b => (b as IGameUIButtonIdentifier)?.ButtonId == pButtonId);
		if (button != null && Object.FindObjectsOfType<UICamera>().Any(c => c.useTouch))
		{
			button.gameObject.SendMessage("OnPress", true);
			button.gameObject.SendMessage("OnPress", false);
			button.gameObject.SendMessage("OnClick");
		}
	}

	private static void BuildLevel(string pLevelName)
	{
		GameObject scene = new GameObject(pLevelName);
		scene.AddComponent<GameCommonSceneManager>();
		AddButton(scene, GameButtonId.Common_Home);
		AddButton(scene, GameButtonId.Common_Map);
		AddButton(scene, GameButtonId.Common_Store);
		GameUISwitchSpriteIDButton music = AddChild(scene, GameButtonId.Common_Music).AddComponent<GameUISwitchSpriteIDButton>();
		music.buttonId = GameButtonId.Common_Music;
		music.data = new TallenorUISwitchSpriteButtonData { normalSpriteName = "music_on", pressedSpriteName = "music_on_pressed", offNormalSpriteName = "music_off", offPressedSpriteName = "music_off_pressed" };
	}

	private static void AddButton(GameObject pParent, GameButtonId pButtonId)
	{
		GameUISpriteIDButton button = AddChild(pParent, pButtonId).AddComponent<GameUISpriteIDButton>();
		button.buttonId = pButtonId;
		button.data = new TallenorUISpriteButtonData { normalSpriteName = pButtonId + "_normal", pressedSpriteName = pButtonId + "_pressed" };
	}

	private static GameObject AddChild(GameObject pParent, GameButtonId pButtonId)
	{
		GameObject child = new GameObject(pButtonId.ToString());
		child.transform.parent = pParent.transform;
		child.AddComponent<UISprite>();
		return child;
	}
}
