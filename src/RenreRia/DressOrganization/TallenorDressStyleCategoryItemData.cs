namespace RenreRia.DressOrganization
{
	public class TallenorDressModelItem
	{
		/// <summary>
		/// The item starts locked until the full version is bought or a reward unlocks it.
		/// </summary>
		public bool isLocked;
	}
	
	public class TallenorDressStyleItemInfo
	{
		public TallenorDressModelItem modelItem = new TallenorDressModelItem();
	}
	
	public class TallenorDressStyleCategoryItemData
	{
		public TallenorDressStyleItemInfo StyleItemInfo = new TallenorDressStyleItemInfo();
	}
}
