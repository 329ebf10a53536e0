/*
 * Unlocks a dress icon after a rewarded video. ShowRewardAdsUnlockItem stores the icon and the
 * effect prefab, then starts the video. The completion callback refreshes the lock flags of every
 * icon in the same grid. On success it also unlocks the icon, records its model item with the
 * dress controller, and plays the unlock particle effect on the icon for two seconds.
 */
using UnityEngine;
using System.Collections;
using RenreRia.DressOrganization;

public class GameUnlockStyleItemController : MonoBehaviour 
{
	
	private GameUIDressIconSpriteButton mUnlockItemButton;
	private GameObject mUnlockEffectObjectPrefab;
	
	public void ShowRewardAdsUnlockItem(GameUIDressIconSpriteButton pItem, GameObject pUnlockEffectPrefab)
	{
		if(pItem == null)
		{
			return;
		}
		
		mUnlockItemButton = pItem;
		mUnlockEffectObjectPrefab = pUnlockEffectPrefab;
		
		StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(OnDressIconVideoPlayFinished));
	}
	
	private void OnDressIconVideoPlayFinished(bool pSuccess)
	{
		if(mUnlockItemButton == null)
		{
			return;
		}
		
		// Sibling lock flags are refreshed whether or not the video succeeded.
		UIGrid grid = mUnlockItemButton.GetComponentInParent<UIGrid>();
		if(grid != null)
		{
			GameUIDressIconSpriteButton[] items = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
			foreach(GameUIDressIconSpriteButton itm in items)
			{
				itm.UpdateLockFlag();
			}
		}
		
		if(pSuccess)
		{
			mUnlockItemButton.Locked = false;
			
			TallenorDressStyleCategoryItemData styleItem = mUnlockItemButton.ItemData as TallenorDressStyleCategoryItemData;
			TallenorDressController.SharedController.AddRewardUnlockDressItem(styleItem.StyleItemInfo.modelItem);
			
			StartCoroutine(DressShowUnlockEffect(mUnlockItemButton, 2.0f));
		}
		
		// Clearing the stored icon makes any further callback return early until a new unlock is
		// started.
		mUnlockItemButton = null;
	}
	
	private IEnumerator DressShowUnlockEffect(GameUIDressIconSpriteButton pIconItem, float pDuration)
	{
		if(mUnlockEffectObjectPrefab == null)
		{
			Debug.LogWarning("GameUnlockStyleItemController->DressShowUnlockEffect: dress unlock effect prefab is null, will not show any effect.");
			yield break;
		}
		
		if(pIconItem == null)
		{
			yield break;
		}
		
		// Removes an earlier effect first so that the lookup below finds the new instance. It is
		// detached before Destroy because Destroy is deferred to the end of the frame and would
		// otherwise still be found as a child.
		ParticleSystem oldEffects = pIconItem.GetComponentInChildren<ParticleSystem>();
		if(oldEffects != null)
		{
			oldEffects.Stop();
			if(oldEffects.audio != null)
			{
				oldEffects.audio.Stop();
			}
			oldEffects.transform.parent = null;
			Destroy(oldEffects.gameObject);
		}
		
		
		GameObject effectObj = Instantiate(mUnlockEffectObjectPrefab) as GameObject;
		if(effectObj != null)
		{
			effectObj.transform.parent = pIconItem.transform;
			effectObj.transform.localPosition = Vector3.zero;
			effectObj.transform.localRotation = Quaternion.identity;
			effectObj.transform.localScale = Vector3.one;
		}
		
		// The particle system comes from the newly parented prefab instance; if the prefab has
		// none, the method warns and shows nothing.
		ParticleSystem unlockEffect = pIconItem.GetComponentInChildren<ParticleSystem>();
		if(unlockEffect == null)
		{
			Debug.LogWarning("GameUnlockStyleItemController->DressShowUnlockEffect: unlock effect object not be set, will not show any effect.");
			yield break;
		}
		
		if(unlockEffect.audio != null)
		{
			unlockEffect.audio.Play();
		}
		unlockEffect.Play();
		
		yield return new WaitForSeconds(pDuration);
		
		unlockEffect.Stop();
		if(unlockEffect.audio != null)
		{
			unlockEffect.audio.Stop();
		}
		// Removes the effect object once the duration has passed, leaving the icon without a
		// particle child for the next unlock.
		Destroy(unlockEffect.gameObject);
	}
}
