/*
 * Code-behind for a popup page whose XAML content binds to the clamp meter reading view model.
 */
using System;

using Rg.Plugins.Popup.Pages;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClampSelectPopupPage : BasePopupPage
	{
		public ClampSelectPopupPage ()
		{
			InitializeComponent ();
            // Bindings declared in the XAML resolve against this view model, which is taken from
            // the app's locator rather than created here.
            BindingContext = App.VMLocator.ClampMeterReadingVM;
		}

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
        }
	}
}
