using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    /// <summary>
    /// Lists the closed jobs; tapping one opens it, and the search bar filters the list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClosedJobsPage : BaseContentPage
    {
        public ClosedJobsPage()
        {
            InitializeComponent();

            // The binding context is the locator's shared view model, which reloads the list each
            // time the page appears.
            this.BindingContext = App.VMLocator.ClosedJobsVM;
        }

        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar currentBar = (SearchBar)sender;
            // Filters on every keystroke; the search button runs PerformSearch with the same text.
            App.VMLocator.ClosedJobsVM.UpdateJobsList(currentBar.Text);
        }
    }
}
