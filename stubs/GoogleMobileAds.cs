// Stand-in for the Google Mobile Ads SDK's types that src/Ads names and doesn't hold: plain, empty types.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}
