/*
 * Popup page whose XAML bindings read the view model held at App.VMLocator.VacuumgaugeReadingVM,
 * and whose button closes the topmost popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeUnitSelectPopupPage : BasePopupPage
    {
        public ObservableCollection<string> Items { get; set; }

        public VacuumgaugeUnitSelectPopupPage()
        {
            InitializeComponent();

            // The binding context is the instance held by App.VMLocator rather than a new one, so
            // bound values reflect and change that instance's state.
            BindingContext = App.VMLocator.VacuumgaugeReadingVM;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // PopAsync is only called when at least one popup is open.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
