/*
 * Builds the page from its compiled XAML, then binds it to the view model taken from the app's
 * locator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobManagementPage : BaseContentPage
    {
        public JobManagementPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.JobManagementPageVM;
        }
    }
}
