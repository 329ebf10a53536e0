using System.Collections.Generic;

namespace RenreRia.DressOrganization
{
	public class TallenorDressController
	{
		private static TallenorDressController mSharedController;
		private HashSet<TallenorDressModelItem> mRewardUnlockDressItems = new HashSet<TallenorDressModelItem>();
		
		public static TallenorDressController SharedController
		{
			get
			{
				if (mSharedController == null)
				{
					mSharedController = new TallenorDressController();
				}
				
				return mSharedController;
			}
		}
		
		public void AddRewardUnlockDressItem(TallenorDressModelItem pModelItem)
		{
			mRewardUnlockDressItems.Add(pModelItem);
		}
		
		public bool IsRewardUnlockDressItem(TallenorDressModelItem pModelItem)
		{
			return mRewardUnlockDressItems.Contains(pModelItem);
		}
	}
}
