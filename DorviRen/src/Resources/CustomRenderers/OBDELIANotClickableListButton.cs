using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A button inside a list row that does not take focus, so a tap selects the row (Android OBDELIANotClickableListButtonRenderer).
    /// </summary>
    public class OBDELIANotClickableListButton : Button
    {
        #region Constructors

        public OBDELIANotClickableListButton()
        {
        }

        #endregion
    }
}
