/*
 * Builds the page's controls from its XAML, then binds them to the view model that App.VMLocator
 * returns for SP565 readings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP565MultiAverageContentPage : BaseContentPage
    {
        public SP565MultiAverageContentPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SP565ReadingVM;
        }
    }
}
