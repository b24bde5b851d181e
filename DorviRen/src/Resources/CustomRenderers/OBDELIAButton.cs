using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// The app's button; its look comes from the OBDELIAButtonStyle resource.
    /// </summary>
    public class OBDELIAButton : Button
    {
        #region Constructors

        public OBDELIAButton()
        {
        }

        #endregion
    }
}
