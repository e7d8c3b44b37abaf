/*
 * Two ways of handling in-app purchases. A default processor receives completed results, checks
 * SKUs, supplies the Android public key, and can finish each purchase through its result. A custom
 * processor receives each purchase and records how it resolved.
 */
namespace GoogleMobileAds.Api
{
	public interface IInAppPurchaseResult {
		string ProductId { get; }
		void FinishPurchase();
	}
	
	// Delegate methods for the Default In App Purchase Processor
	public interface IDefaultInAppPurchaseProcessor
	{
		void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);
		bool IsValidPurchase(string sku);
		string AndroidPublicKey { get; }
	}
	
	// Delegate methods for the Custom In App Purchase Processor
	public interface ICustomInAppPurchase {
		string ProductId { get; }
		void RecordResolution(PurchaseResolutionType resolution);
	}

	/// <summary>
	/// Failure is zero, so an unset resolution counts as a failure.
	/// </summary>
	public enum PurchaseResolutionType
	{
		Failure = 0,		/// in app purchase has failed, user not allowed access to content.
		Success = 1,  	  /// in app purchase has succeeded, user allowed access to content.
		Cancelled = 2,	/// in app purchase has been cancelled.
		InvalidProduct = 3	/// the purchase made no sense from a server perspective. Do not allow access to content.
	}
	public interface ICustomInAppPurchaseProcessor {
		void ProcessInAppPurchase(ICustomInAppPurchase purchase);
	}
}
