/*
 * Builds the multi-room tabbed page and binds it to the shared multi-room view model, which is
 * then asked to set up the tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiRoomParentTabbedPage : BaseTabbedPage
    {
        public MultiRoomParentTabbedPage()
        {
            InitializeComponent();

            this.BindingContext = App.VMLocator.MultiRoomPageVM;
            // The view model keeps this page in tabbedPages, and it is stored before
            // InitialiseTabbedPages is called.
            App.VMLocator.MultiRoomPageVM.tabbedPages = this;
            App.VMLocator.MultiRoomPageVM.InitialiseTabbedPages();
        }
    }
}
