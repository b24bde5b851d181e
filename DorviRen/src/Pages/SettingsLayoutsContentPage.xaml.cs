/*
 * Code-behind for a compiled XAML page whose data bindings resolve against the SettingsVM object
 * held by App.VMLocator.
 */
using DorviRen.Helpers;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsLayoutsContentPage : BaseContentPage
    {
        public SettingsLayoutsContentPage()
        {
            // Creates the controls declared in the XAML before the binding context is assigned.
            InitializeComponent();
            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
