/*
 * Binds this tabbed page to the shared SP341ReadingVM, gives that view model a reference to the
 * page, then asks it to initialise the tabs.
 */
namespace DorviRen.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SP341ParentTabbedPage : global::DorviRen.Pages.BaseTabbedPage {
        public SP341ParentTabbedPage() {
            InitializeComponent();
            BindingContext = App.VMLocator.SP341ReadingVM;
            // Set before InitialiseTabbedPages runs, so the view model already holds this page
            // during that call.
            App.VMLocator.SP341ReadingVM.tabbedPages = this;
            App.VMLocator.SP341ReadingVM.InitialiseTabbedPages();
        }
    }
}
