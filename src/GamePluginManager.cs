using System;
using System.Collections;

/// <summary>
/// The store and native dialogs; each coroutine ends when the platform has answered.
/// </summary>
public class GamePluginManager
{
	private static GamePluginManager mShareManager;
	
	public static GamePluginManager ShareManager
	{
		get
		{
			if (mShareManager == null)
			{
				mShareManager = new GamePluginManager();
			}
			
			return mShareManager;
		}
	}
	
	public bool StoreKitIsSupported
	{
		get
		{
			return NativeStore.PaymentsSupported;
		}
	}
	
	public bool IsParentalGateEnabled
	{
		get
		{
			return true;
		}
	}
	
	public bool StoreKitShouldShowPrompt
	{
		get
		{
			return true;
		}
	}
	
	public bool StoreProductInfoIsUpdated { get; private set; }
	
	public IEnumerator AlertViewShow(string pTitle, string pMessage, string pButton)
	{
		return WaitAnswer<string>(pAnswer => NativeStore.ShowAlert(pTitle, pMessage, pButton, pAnswer), null);
	}
	
	public IEnumerator ShowParentalGate(Action<bool> pEndAction)
	{
		return WaitAnswer<bool>(NativeStore.ShowParentalGate, pEndAction);
	}
	
	public IEnumerator StoreKitUpdateProductInfos()
	{
		return WaitAnswer<string[]>(pAnswer => NativeStore.RequestProductInfos(new string[] { GameData.FullVersionBundleId }, pAnswer), pInfos => StoreProductInfoIsUpdated = true);
	}
	
	/// <summary>
	/// A paid purchase is recorded in GameData.
	/// </summary>
	public IEnumerator StoreKitPurchaseProduct(string pBundleId)
	{
		return WaitAnswer<bool>(pAnswer => NativeStore.Purchase(pBundleId, pAnswer), pIsPaid =>
		{
			if (pIsPaid)
			{
				GameData.SharedData.SetBundleIdBought(pBundleId);
			}
		});
	}
	
	public IEnumerator StoreKitRestore()
	{
		return WaitAnswer<string[]>(NativeStore.Restore, pBundleIds => Array.ForEach(pBundleIds, GameData.SharedData.SetBundleIdBought));
	}
	
	private IEnumerator WaitAnswer<T>(Action<Action<T>> pAsk, Action<T> pAnswered)
	{
		bool answered = false;
		
		pAsk(delegate(T pAnswer) {
			answered = true;
			
			if (pAnswered != null)
			{
				pAnswered(pAnswer);
			}
		});
		
		while (!answered)
		{
			yield return null;
		}
	}
}
