using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// An entry whose text is all selected when it takes focus (Android SelectableEntryRenderer).
    /// </summary>
    public class SelectableEntry : Entry
    {
        #region Constructors

        public SelectableEntry()
        {
        }

        #endregion
    }
}
