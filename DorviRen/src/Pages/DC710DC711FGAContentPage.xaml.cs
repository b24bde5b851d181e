using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    /// <summary>
    /// The DC710/DC711 flue gas analysis tab: live readings laid out as the FGA layout settings
    /// say (a list in the chosen order, or the custom two-column layout).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC710DC711FGAContentPage : BaseContentPage
    {
        public DC710DC711FGAContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the shared
            // reading view model.
            BindingContext = App.VMLocator.DC710DC711ReadingVM;
        }
    }
}
