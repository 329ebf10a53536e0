/*
 * Holds a background music name and a volume, both fixed at construction; the volume is 0.7 when
 * none is given.
 */
using UnityEngine;

public class GameBgMusicContentInfo
{
	private float mBgMusicVolum = 0.7f;
	private string mBgMusicName;

	public GameBgMusicContentInfo(string pBgMusicName, float pBgMusicVolum = 0.7f)
	{
		mBgMusicName = pBgMusicName;
		mBgMusicVolum = pBgMusicVolum;
	}
	
	public string BgMusicName{
		get{
			return mBgMusicName;
		}
	}
	
	public float BgMusicVolum{
		get{
			return mBgMusicVolum;
		}
	}
}
