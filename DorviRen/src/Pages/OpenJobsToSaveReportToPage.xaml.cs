/*
 * Binds the page to the locator's view model and refreshes its open-jobs list from App.JobsDB
 * whenever the search text changes.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenJobsToSaveReportToPage : BaseContentPage
    {
        public OpenJobsToSaveReportToPage()
        {
            InitializeComponent();

            // The handler below writes to this same locator instance, so the list it sets is the
            // one the page shows.
            this.BindingContext = App.VMLocator.OpenJobsToSaveReportToVM;
        }

        #region Event Handlers

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;
            // Each text change runs a new database query with the current text.
            App.VMLocator.OpenJobsToSaveReportToVM.listOpenJobs = App.JobsDB.GetOpenJobsList(searchBar.Text);
        }

        #endregion
    }
}
