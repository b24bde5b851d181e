// Stand-in for the Sharpnado HorizontalListView package (not served here): only the members DorviRen calls and its XAML sets.
namespace Sharpnado.HorizontalListView.RenderedViews
{
    /// <summary>
    /// Which way a HorizontalListView lays its items out.
    /// </summary>
    public enum HorizontalListViewLayout
    {
        /// <summary>
        /// One row, side by side (the default).
        /// </summary>
        Horizontal,

        /// <summary>
        /// One column, one item under the other.
        /// </summary>
        Vertical
    }
}
