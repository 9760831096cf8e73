/*
 * Enumerates ad screen positions and gender values, each with a fixed numeric code.
 */
namespace GoogleMobileAds.Api
{
  public enum AdPosition
  {
    Top = 0,
    Bottom,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Center
  };

  public enum Gender
  {
    Unknown = 0,
    Male = 1,
    Female = 2
  };
}
