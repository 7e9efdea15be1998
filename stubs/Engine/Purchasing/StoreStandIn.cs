// The billing stand-in's own controls (no Unity counterpart): a test approves a purchase before the game asks for it; everything else is declined.
// The store keeps the receipts it issued for approved purchases: those, and only those, pass CrossPlatformValidator.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

namespace Headless
{
	public static class StoreStandIn
	{
		static readonly Dictionary<string, int> approvals = new Dictionary<string, int>();
		static readonly List<string> requests = new List<string>();
		static readonly Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();
		static int transactions;

		/// <summary>Lets the next purchase of that product go through (one purchase per call); the store then hands the
		/// game a receipt that CrossPlatformValidator accepts.</summary>
		public static void ApprovePurchase(string productId)
		{
			approvals.TryGetValue(productId, out int count);
			approvals[productId] = count + 1;
		}

		/// <summary>Product ids the game asked to buy, in order.</summary>
		public static IReadOnlyList<string> purchasesRequested { get { return requests; } }

		internal static void Requested(string productId) { requests.Add(productId); }

		internal static bool TakeApproval(string productId)
		{
			if (!approvals.TryGetValue(productId, out int count) || count == 0) return false;
			approvals[productId] = count - 1;
			return true;
		}

		internal static string NewReceipt(string productId)
		{
			transactions++;
			var receipt = new IssuedReceipt(productId, "standin-" + transactions);
			string text = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + receipt.transactionID + "\",\"ProductID\":\"" + productId + "\",\"Payload\":\"\"}";
			issued[text] = receipt;
			return text;
		}

		/// <summary>The purchase behind a receipt this store issued, or null for any other text.</summary>
		internal static IPurchaseReceipt Issued(string receipt)
		{
			return receipt != null && issued.TryGetValue(receipt, out IssuedReceipt found) ? found : null;
		}

		sealed class IssuedReceipt : IPurchaseReceipt
		{
			internal IssuedReceipt(string productID, string transactionID)
			{
				this.productID = productID;
				this.transactionID = transactionID;
				purchaseDate = DateTime.UtcNow;
			}
			public string productID { get; private set; }
			public DateTime purchaseDate { get; private set; }
			public string transactionID { get; private set; }
		}

		internal static void ResetAll() { approvals.Clear(); requests.Clear(); issued.Clear(); transactions = 0; }
	}
}
