// Stand-in for Android.Util (DisplayMetrics, TypedValue, ComplexUnitType) of Mono.Android: screen metrics the host
// sets and the unit conversions made from them.
namespace Android.Util
{
    /// <summary>
    /// The screen: size in pixels and density (pixels per density-independent pixel).
    /// </summary>
    public class DisplayMetrics
    {
        #region Public Properties
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        /// <summary>
        /// 1 is the baseline screen (160 dpi) until the host sets the density of the phone it plays.
        /// </summary>
        public float Density { get; set; } = 1f;
        #endregion
    }

    /// <summary>
    /// Units of a dimension.
    /// </summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public static class TypedValue
    {
        #region Public Methods
        /// <summary>
        /// The value in pixels: Px as it is, Dip and Sp times the density (font scale 1).
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                case ComplexUnitType.Sp:
                    return value * metrics.Density;
                default:
                    return value;
            }
        }
        #endregion
    }
}
