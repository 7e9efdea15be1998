// The billing stand-in's own controls (no Unity counterpart): a test approves a purchase before the game asks for it; everything else is declined.
using System.Collections.Generic;

namespace Headless
{
	public static class StoreStandIn
	{
		static readonly Dictionary<string, int> approvals = new Dictionary<string, int>();
		static readonly List<string> requests = new List<string>();
		static int transactions;

		/// <summary>Lets the next purchase of that product go through (one purchase per call); the store then hands the
		/// game an unsigned receipt, which CrossPlatformValidator still refuses.</summary>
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
			return "{\"Store\":\"StandIn\",\"TransactionID\":\"standin-" + transactions + "\",\"ProductID\":\"" + productId + "\",\"Payload\":\"\"}";
		}

		internal static void ResetAll() { approvals.Clear(); requests.Clear(); transactions = 0; }
	}
}
