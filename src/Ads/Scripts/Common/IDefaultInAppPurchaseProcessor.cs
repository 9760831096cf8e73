/*
 * Declares a contract with an Android key property, a purchase-result handler and an SKU check.
 */
namespace GoogleMobileAds.Api
{
  using GoogleMobileAds.Api;
  
  public interface IDefaultInAppPurchaseProcessor 
  {

	  string AndroidPublicKey { get; }

	  void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

	  bool IsValidPurchase(string sku);

  }

}
