// Stand-in for UnityEngine.Purchasing.Security (billing library, headless): no key is made here; Validate accepts only the receipt the stand-in store issued for a purchase a test approved, and throws for any other.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException() { }
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		readonly byte[] googlePublicKey, appleRootCert;
		readonly string appBundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			this.googlePublicKey = googlePublicKey;
			this.appleRootCert = appleRootCert;
			this.appBundleId = appBundleId;
		}

		/// <summary>
		/// There is no store key to check a signature against: a receipt is good only when the stand-in store issued it
		/// for an approved purchase; any other receipt throws IAPSecurityException.
		/// </summary>
		public IPurchaseReceipt[] Validate(string receipt)
		{
			IPurchaseReceipt issued = Headless.StoreStandIn.Issued(receipt);
			if (issued == null)
				throw new IAPSecurityException("Receipt for " + appBundleId + " is not one the store issued (the stand-in holds no store keys: "
					+ (googlePublicKey?.Length ?? 0) + " and " + (appleRootCert?.Length ?? 0) + " key bytes given).");
			return new[] { issued };
		}
	}
}
