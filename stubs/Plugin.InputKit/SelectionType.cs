// Stand-in for the Plugin.InputKit package (not served here): only the members DorviRen's XAML sets.
namespace Plugin.InputKit.Shared
{
    /// <summary>
    /// How a SelectionView lets the user choose.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// One item at a time: choosing an item clears the one chosen before.
        /// </summary>
        RadioButton
    }
}
