using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// An entry drawn without the platform's underline or background (Android OBDELIAEmptyEntryRenderer).
    /// </summary>
    public class OBDELIAEmptyEntry : Entry
    {
        #region Constructors

        public OBDELIAEmptyEntry()
        {
        }

        #endregion
    }
}
