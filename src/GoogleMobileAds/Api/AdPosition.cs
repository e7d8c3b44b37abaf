/*
 * Screen anchors passed when a banner or native express view is created; Top is zero.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Possible positions for an ad in a view.
    /// </summary>
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6,
    }
}
