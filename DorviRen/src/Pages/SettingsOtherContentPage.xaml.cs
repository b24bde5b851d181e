#region Usings

using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsOtherContentPage : BaseContentPage
    {
        #region Constructors

        public SettingsOtherContentPage()
        {
            InitializeComponent();

            // Shared settings view model, so choices made here are seen by every page bound to it.
            BindingContext = App.VMLocator.SettingsVM;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Event handler for colour box view tap gesture tapped
        /// event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ColourBoxViewTapGestureTapped(object sender, System.EventArgs e)
        {
            // The colour picker in row 5 is hidden; focusing it opens its selection list, so
            // tapping the colour swatch acts as the picker's trigger.
            pickerColorPicker.Focus();
        }

        #endregion
    }
}
