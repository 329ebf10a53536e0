/*
 * Runs one store purchase or restore, then calls onProcessFinished and destroys its own
 * GameObject. For a purchase, if the plugin manager asks for a prompt and both a popup prefab and
 * a preview texture name are set, it waits for any other screen popup to close. It then builds a
 * preview popup under the screen root, wires its buttons and the screen mask, and waits until the
 * popup has disappeared. Otherwise it buys at once. mIsProcessing is set while a store call runs,
 * and the popup's clicks, presses and outside clicks are ignored during that time.
 */
using UnityEngine;
using System.Collections;
using RenreRia.GlobalCommon;

[AddComponentMenu("Game/Common/StoreProduct Purchase")]
public class GameStoreProductPurchase : MonoBehaviour 
{
	public delegate void OnProcessFinished();
	public OnProcessFinished onProcessFinished;
	
	public GameObject previewPopupObjectPrefab;
	
	private TallenorUITransitionPlayer mPreviewPopup;
	private bool mPreviewPopupIsShowing = false;
	
	private bool mIsProcessing = false;
	
	private GameMainController mMainController;
	private GamePluginManager mPluginManager;
	
	private TallenorStoreProductItemData mProductItemData;
	
	
	public IEnumerator ProcessPreviewPurchase(TallenorStoreProductItemData pProductData)
	{
		mMainController = GameMainController.SharedController;
		mPluginManager = GamePluginManager.ShareManager;
		
		mProductItemData = pProductData;
		
		yield return new WaitForEndOfFrame();
		
		if(mPluginManager.StoreKitShouldShowPrompt && previewPopupObjectPrefab != null && !string.IsNullOrEmpty(mProductItemData.UIPreviewTexture))
		{
			Texture2D previewTexture = Resources.Load(mProductItemData.UIPreviewTexture, typeof(Texture2D)) as Texture2D;
			string previewTitle = Localization.Get(mProductItemData.Title);
			
			// Only one screen popup may show at a time, so this waits on the shared flag and then
			// claims it; the flag is released after this popup is destroyed.
			while(mMainController.ScreenPopupIsShowing)
			{
				yield return new WaitForEndOfFrame();
			}
			
			mMainController.ScreenPopupIsShowing = true;
			
			GameObject previewPopupObj = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, previewPopupObjectPrefab);
			mPreviewPopup = previewPopupObj.GetComponent<TallenorUITransitionPlayer>();
			
			mPreviewPopup.onUIAppeared += OnPreviewPopupAppeared;
			mPreviewPopup.onUIDisappeared += OnPreviewPopupDisappeared;
			
			GameUIPopupStoreProductContent previewContent = mPreviewPopup.GetComponentInChildren<GameUIPopupStoreProductContent>();
			previewContent.ContentTexture = previewTexture;
			previewContent.ContentTitle = previewTitle;
			
			mMainController.MainScreenMask.onMaskClicked += OnPopupOutsideClicked;
			
			// Button sounds follow the music setting as read once, when the popup opens.
			bool soundOn = mMainController.MusicIsOn;
			
			GameUISpriteIDButton[] buttons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
			foreach(GameUISpriteIDButton button in buttons)
			{
				button.onWidgetClicked += OnPreviewPopupButtonClicked;
				button.onWidgetPressed += OnPreviewPopupButtonPressed;
				
				UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
				if(buttonSound != null)
				{
					buttonSound.enabled = soundOn;
				}
			}
			
			mMainController.MainScreenMask.ColliderEnabled = true;
			mMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.75f), 0.3f);
			
			mPreviewPopupIsShowing = true;
			mPreviewPopup.Appear();
			
			// Leaves this loop only when OnPreviewPopupDisappeared clears the flag. A purchase
			// started from the Buy button does not close the popup, so it stays open until it is
			// dismissed.
			while(mPreviewPopupIsShowing)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Every handler is removed before the popup is destroyed, so the shared mask and the
			// buttons stop calling into this object.
			mMainController.MainScreenMask.onMaskClicked -= OnPopupOutsideClicked;
			
			mPreviewPopup.onUIAppeared -= OnPreviewPopupAppeared;
			mPreviewPopup.onUIDisappeared -= OnPreviewPopupDisappeared;
			
			foreach(GameUISpriteIDButton button in buttons)
			{
				button.onWidgetClicked -= OnPreviewPopupButtonClicked;
				button.onWidgetPressed -= OnPreviewPopupButtonPressed;
			}
			
			// Drops the popup's reference to the texture before the texture asset loaded above is
			// unloaded.
			previewContent.ContentTexture = null;
			Destroy(previewPopupObj);
			
			mMainController.ScreenPopupIsShowing = false;
			
			Resources.UnloadAsset(previewTexture);
		}
		else
		{
			yield return StartCoroutine(PurchaseProduct());
		}
		
		if(onProcessFinished != null)
		{
			onProcessFinished();
		}
		
		Destroy(gameObject);
	}
	
	private void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
	{
	}
	
	private void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
	{
		mPreviewPopupIsShowing = false;
	}
	
	private void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if(!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if(mIsProcessing)
		{
			return;
		}
		
		GameUISpriteIDButton button = pButton as GameUISpriteIDButton;
		GameButtonId buttonId = button.buttonId;
		
		// Only the Buy button acts here; other button ids are ignored.
		if(buttonId == GameButtonId.Store_Preview_Buy)
		{
			// purchase product
			StartCoroutine(PurchaseProduct());
		}
	}
	
	private void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		if(!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if(mIsProcessing)
		{
			return;
		}
		
		pButton.Pressed = pIsDown;
	}
	
	/// <summary>
	/// Starts the popup's disappear transition and fades the mask out; the wait in
	/// ProcessPreviewPurchase ends when the disappear callback fires.
	/// </summary>
	private void OnPopupOutsideClicked()
	{
		if(!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if(mIsProcessing)
		{
			return;
		}
		
		mPreviewPopup.Disappear();
		
		mMainController.MainScreenMask.ColliderEnabled = false;
		mMainController.ScreenFadeMask(Color.clear, 0.3f);
	}
	
	
	/// <summary>
	/// The flag brackets the plugin's purchase coroutine, so popup input is ignored until it
	/// completes.
	/// </summary>
	private IEnumerator PurchaseProduct()
	{
		mIsProcessing = true;
		
		yield return StartCoroutine(mPluginManager.StoreKitPurchaseProduct(mProductItemData.BundleId));
		
		mIsProcessing = false;
	}
	
	public IEnumerator ProcessRestore()
	{
		mMainController = GameMainController.SharedController;
		mPluginManager = GamePluginManager.ShareManager;
		
		yield return new WaitForEndOfFrame();
		
		// Set around the restore so the guards in the popup handlers see a store call in progress.
		mIsProcessing = true;
		
		yield return StartCoroutine(mPluginManager.StoreKitRestore());
		
		mIsProcessing = false;
		
		if(onProcessFinished != null)
		{
			onProcessFinished();
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// A back event is handled like a click outside the popup, so the same showing and processing
	/// guards apply.
	/// </summary>
	public void ProcessBackEvent()
	{
		OnPopupOutsideClicked();
	}
}
