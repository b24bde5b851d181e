/*
 * Popup page that builds its compiled XAML layout and binds it to the app-wide vacuum gauge
 * reading view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugePopupPage : BasePopupPage
    {
        public VacuumgaugePopupPage() : base()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings attach to controls that already
            // exist.
            BindingContext = App.VMLocator.VacuumgaugeReadingVM;
        }
    }
}
