namespace GoogleMobileAds.Common
{
  using System;

  using GoogleMobileAds.Api;

  // Represents a client object responsible for asynchronously loading an ad.
  internal interface IAdLoaderClient
  {
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    
    event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

    // Loads an ad request.
    void LoadAd(AdRequest request);
  }
}
