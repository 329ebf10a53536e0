using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;

public class GameUIDressIconSpriteButton : TallenorUIWidget<TallenorUISpriteButtonData>
{
	public object ItemData { get; set; }
	public bool Locked { get; set; }
	
	/// <summary>
	/// Locked when the item starts locked and no reward has unlocked it.
	/// </summary>
	public void UpdateLockFlag()
	{
		TallenorDressStyleCategoryItemData styleItem = ItemData as TallenorDressStyleCategoryItemData;
		
		if (styleItem != null)
		{
			TallenorDressModelItem modelItem = styleItem.StyleItemInfo.modelItem;
			Locked = modelItem.isLocked && !TallenorDressController.SharedController.IsRewardUnlockDressItem(modelItem);
		}
	}
}
