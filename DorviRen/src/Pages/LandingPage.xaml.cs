/*
 * Connects a compiled XAML page to the landing view model from the app's locator, binding it and
 * forwarding the about button's press and release events to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
	{
		public LandingPage ()
		{
			InitializeComponent ();
            BindingContext = App.VMLocator.LandingPageVM;
		}

        private void OnAboutButtonPressed(object sender, System.EventArgs args)
        {
                   // If the locator's view model is null, the press is silently ignored.
                   App.VMLocator.LandingPageVM?.OnAboutButtonPressed();
        }
        private void OnAboutButtonReleased(object sender, System.EventArgs args)
        {
            App.VMLocator.LandingPageVM?.OnAboutButtonReleased();
        }
    }
}
