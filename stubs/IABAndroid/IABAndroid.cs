// A stand-in for the store's billing plugin (IABAndroid). Billing is supported; a purchase or a
// restoration always ends unpaid. Only a test's own call (answersPaid, seen by the Tests assembly
// alone) can make it answer paid.
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

public class IABAndroid
{
	internal static bool answersPaid;

	static IABAndroidEventListener Listener()
	{
		return (IABAndroidEventListener)Object.FindObjectOfType(typeof(IABAndroidEventListener));
	}

	public static void init(string publicKey)
	{
		IABAndroidEventListener listener = Listener();
		listener.billingSupported = true;
		listener.billingSupportedEventFired = true;
	}

	public static void purchaseProduct(string productId)
	{
		IABAndroidEventListener listener = Listener();
		listener.isPurchaseSuccessful = answersPaid;
		listener.transactionFinished = true;
	}

	public static void restoreTransactions()
	{
		IABAndroidEventListener listener = Listener();
		listener.isPurchaseSuccessful = answersPaid;
		listener.purchasesRestorationSuccessful = answersPaid;
		listener.purchasesRestorationFinished = true;
		listener.transactionFinished = true;
	}

	public static void stopBillingService()
	{
	}
}
