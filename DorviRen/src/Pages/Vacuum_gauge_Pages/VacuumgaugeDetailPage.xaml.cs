/*
 * Popup page showing the shared vacuum gauge reading view model; it exposes itself through the
 * static Current property while visible, so other code can reach its plot view via GetView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeDetailPage : BasePopupPage
    {
        public VacuumgaugeDetailPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.VacuumgaugeReadingVM;
            Current = this;
        }

        public static VacuumgaugeDetailPage Current { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Current = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared here, so callers must null-check Current after the popup closes.
            Current = null;
        }

        public View GetView()
        {
            return plot;
        }
    }
}
