/*
 * Shows a popup listing each non-empty pipe result string from the shared pipe sizing view model
 * as a label, and closes all open popups when its button is pressed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;



namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingSingleResultPopupPage : PopupPage
    {
        public PipeSizingSingleResultPopupPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.PipeSizingPageVM;

            // Labels are built only once, here, so results that change after the popup is created
            // are not shown.
            foreach (string _pr in App.VMLocator.PipeSizingPageVM.dPipeResults)
            {
                if (!string.IsNullOrEmpty(_pr))
                {
                    pipes.Children.Add(new Label { Text = _pr });
                }
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The check skips the call when no popup is open; PopAllAsync then closes every
            // stacked popup, not only this one.
            if (PopupNavigation.Instance.PopupStack.Count >= 1)
            {
                await PopupNavigation.Instance.PopAllAsync();
            }
        }
    }
}
