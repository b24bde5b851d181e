// Stand-in for the Plugin.Segmented.Control package (not served here): only the members DorviRen calls.
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    /// <summary>
    /// One segment of a SegmentedControl: the text on it.
    /// </summary>
    public class SegmentedControlOption : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null);

        /// <summary>
        /// Text shown on the segment.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
