// Stand-in for UnityEngine.Purchasing.Security (billing library, headless): no key is made here, so no receipt can be proven and Validate always throws.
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

		/// <summary>Always throws IAPSecurityException: there is no store key to check a receipt against.</summary>
		public IPurchaseReceipt[] Validate(string receipt)
		{
			throw new IAPSecurityException("Receipt for " + appBundleId + " cannot be validated: the stand-in holds no store keys ("
				+ (googlePublicKey?.Length ?? 0) + " and " + (appleRootCert?.Length ?? 0) + " key bytes given).");
		}
	}
}
