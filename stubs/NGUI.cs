// Stand-in for NGUI: the widgets, input messages and localization that the game's scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	private Action mCallback;

	public EventDelegate(Action pCallback)
	{
		mCallback = pCallback;
	}

	public void Execute()
	{
		mCallback();
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float mValue;

	/// <summary>0..1; a new value runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float newValue = Mathf.Clamp(value, 0f, 1f);
			if (newValue != mValue)
			{
				mValue = newValue;
				foreach (EventDelegate callback in onChange.ToArray())
				{
					callback.Execute();
				}
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Moves the content by pDelta.</summary>
	public void Scroll(float pDelta)
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(position.x, position.y + pDelta, position.z);
	}
}

public class UIEventListener : MonoBehaviour
{
	public Action<GameObject, Vector2> onDrag;

	public static UIEventListener Get(GameObject pObject)
	{
		return pObject.GetComponent<UIEventListener>() ?? pObject.AddComponent<UIEventListener>();
	}

	void OnDrag(Vector2 pDelta)
	{
		onDrag?.Invoke(gameObject, pDelta);
	}
}

public class UIGrid : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
	public bool useTouch = true;
	public bool useMouse = true;
}

public class UIPlaySound : MonoBehaviour
{
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public class UITexture : MonoBehaviour
{
	public Texture2D mainTexture;
}

public class UILabel : MonoBehaviour
{
	public string text;
}

public static class Localization
{
	private static Dictionary<string, string> mValues;

	/// <summary>The value of pKey in Resources/Localization.txt ("key = value" lines), else pKey.</summary>
	public static string Get(string pKey)
	{
		if (mValues == null)
		{
			mValues = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
			foreach (string line in asset == null ? new string[0] : asset.text.Split('\n'))
			{
				string[] pair = line.Split('=', 2);
				if (pair.Length == 2)
				{
					mValues[pair[0].Trim()] = pair[1].Trim();
				}
			}
		}
		string value;
		return mValues.TryGetValue(pKey, out value) ? value : pKey;
	}
}
