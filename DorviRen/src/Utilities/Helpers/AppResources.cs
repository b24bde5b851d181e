/*
 * Gives typed access to paddings and colours in the running application's resource dictionary.
 * Each method looks up a fixed key in Application.Current.Resources at call time and casts the
 * result. The key must already be defined and Application.Current must be set, because a missing
 * key throws KeyNotFoundException.
 */
using Xamarin.Forms;

namespace DorviRen.Utilities.Helpers
{
    public static class AppResources
    {

        public static Thickness TPIiOSMainGridPadding()
        {
            // Unboxes the stored Thickness, so a resource of another type under this key throws
            // InvalidCastException.
            return (Thickness)Application.Current.Resources["TPIiOSMainGridPadding"];
        }
        //OBDELIAAndroidMainGridPadding
        public static Thickness OBDELIAAndroidMainGridPadding()
        {
            return (Thickness)Application.Current.Resources["OBDELIAAndroidMainGridPadding"];
        }
        //OBDELIAAndroidMainGridPadding2
        public static Thickness OBDELIAAndroidMainGridPadding2()
        {
            return (Thickness)Application.Current.Resources["OBDELIAAndroidMainGridPadding2"];
        }


        // Color
        public static Color OBDELIAThemeColor()
        {
            // Colour resources are unboxed the same way as the paddings above.
            return (Color)Application.Current.Resources["OBDELIAThemeColor"];
        }
        //LorlaNiaBlueColor
        public static Color LorlaNiaBlueColor()
        {
            return (Color)Application.Current.Resources["LorlaNiaBlueColor"];
        }
        //OBDELIAGreenColor
        public static Color OBDELIAGreenColor()
        {
            return (Color)Application.Current.Resources["OBDELIAGreenColor"];
        }
        //OBDELIABackGroundColor
        public static Color OBDELIABackgroundColor()
        {
            // The key keeps the capital G of BackGround even though the method name does not.
            // Resource keys are case-sensitive strings, so it must match the defined key exactly.
            return (Color)Application.Current.Resources["OBDELIABackGroundColor"];
        }
        //OBDELIAReadingBackGroundColor
        public static Color OBDELIAReadingBackgroundColor()
        {
            return (Color)Application.Current.Resources["OBDELIAReadingBackGroundColor"];
        }
        //TPIFGAReadingBackColor
        public static Color TPIFGAReadingBackColor()
        {
            return (Color)Application.Current.Resources["TPIFGAReadingBackColor"];
        }
    }
}
