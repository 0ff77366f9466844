// Stand-in for the app store's in-app billing (the game names no billing library; the shop asks it to take
// a payment): there is no store here. A purchase is logged and answered unpaid on the next frame, unless a
// test's own call made the next one pay.
using System;
using UnityEngine;
using UnityEngine.StandIn;

public static class Billing
{
	static bool payNext;

	/// <summary>The next purchase is paid (a test's call; by default a purchase is not paid).</summary>
	public static void PayNext() => payNext = true;

	/// <summary>Asks the store to take the payment for a product; completion gets whether it was paid.</summary>
	public static void Purchase(string productId, Action<bool> completion)
	{
		bool paid = payNext;
		payNext = false;
		Debug.Log("Billing: purchase " + productId + (paid ? ", paid" : ", not paid"));
		Engine.Post(() => completion(paid));
	}
}
