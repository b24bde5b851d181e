using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// An editor drawn without the platform's underline or background (Android OBDELIAEmptyEditorRenderer).
    /// </summary>
    public class OBDELIAEmptyEditor : Editor
    {
        #region Constructors

        public OBDELIAEmptyEditor()
        {
        }

        #endregion
    }
}
