/*
 * Builds a Xamarin.Forms page from its compiled XAML and binds it to the view model held in
 * App.VMLocator.GasSafetyRecordVM.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordAddressesContentPage : BaseContentPage
    {
        public GasSafetyRecordAddressesContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.GasSafetyRecordVM;
        }
    }
}
