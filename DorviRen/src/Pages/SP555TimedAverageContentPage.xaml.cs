/*
 * Builds the page from its compiled XAML, then binds it to the SP555ReadingVM instance held by the
 * app's VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP555TimedAverageContentPage : BaseContentPage
    {
        public SP555TimedAverageContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP555ReadingVM;
        }
    }
}
