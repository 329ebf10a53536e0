// Stand-in for the platform store and native dialogs (billing and device): it answers at once, purchases
// unpaid and restores nothing. The host may turn payments off or fail the parental gate; only a test's
// own call sets the ForTest fields.
using System;

public static class NativeStore
{
	public static bool PaymentsSupported = true;
	public static bool ParentalGatePasses = true;
	public static bool PurchasePaidForTest;
	public static string[] RestoredIdsForTest = new string[0];

	public static void RequestProductInfos(string[] pBundleIds, Action<string[]> pAnswer)
	{
		Console.WriteLine("NativeStore: product infos for " + string.Join(",", pBundleIds));
		pAnswer(pBundleIds);
	}

	public static void Purchase(string pBundleId, Action<bool> pAnswer)
	{
		Console.WriteLine("NativeStore: purchase " + pBundleId + (PurchasePaidForTest ? " paid" : " unpaid"));
		pAnswer(PurchasePaidForTest);
	}

	public static void Restore(Action<string[]> pAnswer)
	{
		Console.WriteLine("NativeStore: restored " + string.Join(",", RestoredIdsForTest));
		pAnswer(RestoredIdsForTest);
	}

	public static void ShowAlert(string pTitle, string pMessage, string pButton, Action<string> pDismissed)
	{
		Console.WriteLine("NativeStore: alert [" + pTitle + "] " + pMessage + " [" + pButton + "]");
		pDismissed(pButton);
	}

	public static void ShowParentalGate(Action<bool> pAnswer)
	{
		Console.WriteLine("NativeStore: parental gate " + (ParentalGatePasses ? "passed" : "failed"));
		pAnswer(ParentalGatePasses);
	}
}
