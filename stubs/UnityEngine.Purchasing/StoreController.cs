// Stand-in for the app-store billing service: every purchase and restore answers unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason { PaymentDeclined }

	public static class StoreController
	{
		static readonly HashSet<string> Paid = new HashSet<string>();
		public static readonly List<string> Requests = new List<string>();

		public static void Reset()
		{
			Paid.Clear();
			Requests.Clear();
		}

		// Only a test's own call may mark a product paid; nothing in the game or the start program calls this.
		public static void MarkPaidForTest(string productId)
		{
			Paid.Add(productId);
		}

		public static void InitiatePurchase(string productId, Action<string> purchased, Action<string, PurchaseFailureReason> failed)
		{
			Requests.Add(productId);
			if (Paid.Contains(productId))
				purchased(productId);
			else
				failed(productId, PurchaseFailureReason.PaymentDeclined);
		}

		// Restores the paid products that are not consumed (everything but the diamond packs).
		public static void RestoreTransactions(Action<string> restored, Action<bool> finished)
		{
			Requests.Add("restore");
			bool any = false;
			foreach (string productId in Paid)
			{
				if (productId.StartsWith("diamonds"))
					continue;
				restored(productId);
				any = true;
			}
			finished(any);
		}
	}
}
