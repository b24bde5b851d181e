using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    /// <summary>
    /// Shows the regional contact details, the version and the What's New button; holding the
    /// button offers the log file.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BaseContentPage
    {
        public AboutPage()
        {
            InitializeComponent();

            // Binds to the locator's shared view model.
            BindingContext = App.VMLocator.AboutPageVM;
        }

        #region Event Handlers
        void OnWhatsNewButtonPressed(object sender, EventArgs e)
        {
            App.VMLocator.AboutPageVM.OnWhatsNewButtonPressed();
        }

        void OnWhatsNewButtonReleased(object sender, EventArgs e)
        {
            App.VMLocator.AboutPageVM.OnWhatsNewButtonReleased();
        }
        #endregion
    }
}
