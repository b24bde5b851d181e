/*
 * Displays a XAML-compiled page whose bindings all resolve against the SP323ReadingVM instance
 * exposed by the application's view model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;
using DorviRen.Models;
using GalaSoft.MvvmLight.Messaging;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323DifferentialTemperatureContentPage : BaseContentPage
    {
        public SP323DifferentialTemperatureContentPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML-created elements already exist and
            // their bindings pick up this context.
            BindingContext = App.VMLocator.SP323ReadingVM;
        }
    }
}
