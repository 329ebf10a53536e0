/*
 * Runs the store purchase and restore flows end to end and checks what each leaves behind: popups,
 * the screen mask, game data and the native store log. NativeStore's flags, which GameTest resets,
 * decide whether a purchase is paid, which ids a restore returns, whether payments are supported
 * and whether the parental gate passes.
 */
using System;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	private bool mFinished;

	private GameStoreProductPurchase NewPurchase()
	{
		GameStoreProductPurchase purchase = new GameObject("purchase").AddComponent<GameStoreProductPurchase>();
		// Records that the purchase reported its end; tests then expect the purchase object to be
		// destroyed.
		purchase.onProcessFinished = () => mFinished = true;
		return purchase;
	}

	/// <summary>
	/// The preview popup prefab: a content component, a texture for the preview image, a label for
	/// the title, and a buy button with a click sound.
	/// </summary>
	private static GameObject PopupPrefab()
	{
		GameObject popup = new GameObject("popup");
		popup.AddComponent<TallenorUITransitionPlayer>();
		popup.AddComponent<GameUIPopupStoreProductContent>();
		popup.AddComponent<UITexture>();
		popup.AddComponent<UILabel>();
		GameObject buy = new GameObject("buy");
		buy.transform.parent = popup.transform;
		buy.AddComponent<GameUISpriteIDButton>().buttonId = GameButtonId.Store_Preview_Buy;
		buy.AddComponent<UIPlaySound>();
		Engine.AddPrefab(popup.name, popup);
		return popup;
	}

	[Fact]
	public void PreviewPurchaseShowsThePopupThenCleansUp()
	{
		GameMainController controller = StartGame();
		Transform root = controller.ScreenRootTrans;
		ResourceFile("test_preview.png");
		controller.MusicIsOn = false;
		controller.ScreenPopupIsShowing = true;
		GameStoreProductPurchase purchase = NewPurchase();
		purchase.previewPopupObjectPrefab = PopupPrefab();
		purchase.StartCoroutine(purchase.ProcessPreviewPurchase(new TallenorStoreProductItemData { BundleId = GameData.FullVersionBundleId, Title = "txt_prompt_title_info", UIPreviewTexture = "test_preview" }));
		Host.Run(1f);
		// While another popup is marked as showing, the preview waits; it appears only after the
		// flag is cleared.
		Assert.Null(root.GetComponentInChildren<UITexture>());
		controller.ScreenPopupIsShowing = false;
		Host.Run(1f);
		Texture2D preview = root.GetComponentInChildren<UITexture>().mainTexture;
		Assert.Equal("test_preview", preview.name);
		// The title is a text key, resolved here to "Info".
		Assert.Equal("Info", root.GetComponentInChildren<UILabel>().text);
		Assert.True(controller.ScreenPopupIsShowing && controller.MainScreenMask.ColliderEnabled);
		Assert.Equal(0.75f, controller.MainScreenMask.color.a);
		// The buy button's click sound is turned off.
		Assert.False(root.GetComponentInChildren<UIPlaySound>().enabled);
		GameObject buy = root.GetComponentInChildren<GameUISpriteIDButton>().gameObject;
		buy.SendMessage("OnClick");
		// The second click while a purchase is running adds no second purchase.
		buy.SendMessage("OnClick");
		Host.Run(1f);
		Assert.Equal(1, Count("NativeStore: purchase full_version unpaid"));
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dress));
		// An unpaid purchase keeps Dress locked and the popup open, so the flow has not finished.
		Assert.False(mFinished);
		// Clicking the mask closes the popup, destroys the purchase, unloads the preview texture
		// and restores the mask: hidden, no collider and no click handler.
		controller.MainScreenMask.gameObject.SendMessage("OnClick");
		Host.Run(1f);
		Assert.True(mFinished && purchase == null && preview == null);
		Assert.Null(root.GetComponentInChildren<UITexture>());
		Assert.False(controller.ScreenPopupIsShowing || controller.MainScreenMask.ColliderEnabled);
		Assert.Equal(0f, controller.MainScreenMask.color.a);
		Assert.Null(controller.MainScreenMask.onMaskClicked);
	}

	[Fact]
	public void DirectPurchasePaidByATestUnlocksDressAndRemovesAds()
	{
		StartGame();
		NativeStore.PurchasePaidForTest = true;
		GameStoreProductPurchase purchase = NewPurchase();
		// Without a preview prefab, the purchase goes straight to the native store.
		purchase.StartCoroutine(purchase.ProcessPreviewPurchase(new TallenorStoreProductItemData { BundleId = GameData.FullVersionBundleId }));
		Host.Run(1f);
		Assert.True(mFinished && purchase == null);
		Assert.Equal(1, Count("NativeStore: purchase full_version paid"));
		Assert.True(GameData.SharedData.AdsIsRemoved && GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dress));
	}

	[Fact]
	public void RestoreRecordsEachRestoredId()
	{
		GameStoreProductPurchase purchase = NewPurchase();
		purchase.StartCoroutine(purchase.ProcessRestore());
		Host.Run(1f);
		Assert.True(mFinished && purchase == null);
		// An empty restore finishes without removing ads; restoring the full version id removes
		// them.
		Assert.False(GameData.SharedData.AdsIsRemoved);
		NativeStore.RestoredIdsForTest = new[] { GameData.FullVersionBundleId };
		purchase = NewPurchase();
		purchase.StartCoroutine(purchase.ProcessRestore());
		Host.Run(1f);
		Assert.True(GameData.SharedData.AdsIsRemoved);
	}

	[Fact]
	public void StoreButtonStaysWithoutPaymentsOrWithAFailedGate()
	{
		StartGame();
		NativeStore.PaymentsSupported = false;
		Host.Click(GameButtonId.Common_Store);
		Host.Run(1f);
		// Without payment support the store is not entered and an alert is shown.
		Assert.Contains("alert [Info] In-app purchases are not supported on this system. Please update the system and try again. [OK]", mLog.ToString());
		NativeStore.PaymentsSupported = true;
		NativeStore.ParentalGatePasses = false;
		Host.Click(GameButtonId.Common_Store);
		Host.Run(1f);
		Assert.Equal(1, Count("parental gate failed"));
		// A failed gate stops before any product infos are fetched, and navigation elsewhere still
		// works.
		Assert.Equal(0, Count("product infos"));
		Host.Click(GameButtonId.Common_Map);
		Host.Run(3f);
		Assert.Equal("Map", Application.loadedLevelName);
	}
}
