/*
 * Binds the page to the shared open-jobs view model and forwards each search bar text change to it
 * so it can update the job list.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenJobsPage : BaseContentPage
    {
        public OpenJobsPage()
        {
            InitializeComponent();

            this.BindingContext = App.VMLocator.OpenJobsVM;
        }
        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar currentBar = (SearchBar)sender;
            // Passes the bar's whole current text, read through the cast sender, rather than a
            // value from the event arguments.
            App.VMLocator.OpenJobsVM.UpdateJobsList(currentBar.Text);
        }
    }
}
