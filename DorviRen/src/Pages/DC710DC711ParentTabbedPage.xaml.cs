using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    /// <summary>
    /// Holds the DC710/DC711 analyser tabs (FGA, ambient CO, temperature difference), which the
    /// shared reading view model creates and selects.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC710DC711ParentTabbedPage : BaseTabbedPage
    {
        public DC710DC711ParentTabbedPage()
        {
            InitializeComponent();
            // The XAML title and selected-tab colour bind to the shared reading view model; it
            // must hold this page before it adds the tabs.
            BindingContext = App.VMLocator.DC710DC711ReadingVM;
            App.VMLocator.DC710DC711ReadingVM.tabbedPages = this;
            App.VMLocator.DC710DC711ReadingVM.InitialiseTabbedPages();
        }
    }
}
