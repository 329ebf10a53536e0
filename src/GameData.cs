using System.Collections.Generic;

public class GameData
{
	private static GameData mSharedData;
	
	public const string FullVersionBundleId = "full_version";
	
	/// <summary>
	/// Analytics name of each scene; an empty name is not timed.
	/// </summary>
	public Dictionary<GameSceneId, string> mSceneName = new Dictionary<GameSceneId, string>
	{
		{ GameSceneId.Main, "Main" },
		{ GameSceneId.Map, "Map" },
		{ GameSceneId.Store, string.Empty },
		{ GameSceneId.Dress, "Dress" }
	};
	
	public float mInterstitialsFinishedTime;
	
	private HashSet<string> mBoughtBundleIds = new HashSet<string>();
	
	public static GameData SharedData
	{
		get
		{
			if (mSharedData == null)
			{
				mSharedData = new GameData();
			}
			
			return mSharedData;
		}
	}
	
	public bool AdsIsRemoved
	{
		get
		{
			return mBoughtBundleIds.Contains(FullVersionBundleId);
		}
	}
	
	public void SetBundleIdBought(string pBundleId)
	{
		mBoughtBundleIds.Add(pBundleId);
	}
	
	public bool IsSceneAllowEnter(GameSceneId pSceneId)
	{
		return pSceneId != GameSceneId.Dress || AdsIsRemoved;
	}
}
