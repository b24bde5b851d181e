/*
 * Xamarin.Forms page for Dropbox backup and restore; its XAML-declared controls get their data
 * from the backup/restore view model supplied by the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupRestoreDropboxPage : BaseContentPage
    {
        //==============================================================================
        public BackupRestoreDropboxPage()
        {
            InitializeComponent();

            // Bindings declared in the XAML resolve against this view model.
            this.BindingContext = App.VMLocator.BackupRestoreVM;
        }

        //==============================================================================
    }
}
