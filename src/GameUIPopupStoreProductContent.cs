using UnityEngine;

public class GameUIPopupStoreProductContent : MonoBehaviour
{
	public Texture2D ContentTexture
	{
		set
		{
			GetComponentInChildren<UITexture>().mainTexture = value;
		}
	}
	
	public string ContentTitle
	{
		set
		{
			GetComponentInChildren<UILabel>().text = value;
		}
	}
}
