/*
 * Builds the page's XAML layout, then binds it to the CreateEditJobVM view model taken from the
 * app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceContacts = Microsoft.Graph.Contact;
using GalaSoft.MvvmLight.Command;
using DorviRen.Controls;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateEditJobPage : BaseContentPage
    {
        public CreateEditJobPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML-declared bindings resolve against this
            // view model.
            BindingContext = App.VMLocator.CreateEditJobVM;
        }
    }
}
