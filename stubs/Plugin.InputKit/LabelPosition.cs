// Stand-in for the Plugin.InputKit package (not served here): only the members DorviRen's XAML sets.
namespace Plugin.InputKit.Shared
{
    /// <summary>
    /// Where a label stands beside the view it belongs to.
    /// </summary>
    public enum LabelPosition
    {
        /// <summary>
        /// Before the view.
        /// </summary>
        Before,

        /// <summary>
        /// After the view.
        /// </summary>
        After
    }
}
