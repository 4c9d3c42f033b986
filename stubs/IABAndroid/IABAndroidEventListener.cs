// A stand-in for the store's billing plugin: the scene object that its answers land on.
using UnityEngine;

public class IABAndroidEventListener : MonoBehaviour
{
	public bool billingSupportedEventFired;
	public bool billingSupported;
	public bool transactionFinished;
	public bool isPurchaseSuccessful;
	public bool purchaseCancelled;
	public bool purchasesRestorationFinished;
	public bool purchasesRestorationSuccessful;
}
