/*
 * Page whose XAML content binds to the vacuum gauge reading view model, taken from the app-wide
 * locator.
 */
using DorviRen.Models;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using OxyPlot;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeLiveGraphPage : BaseContentPage
    {
        public VacuumgaugeLiveGraphPage()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, so the bindings declared in the XAML resolve
            // against this view model.
            BindingContext = App.VMLocator.VacuumgaugeReadingVM;
        }
    }
}
