/*
 * Code-behind for a compiled XAML page: the constructor builds the page's controls, then binds
 * them to the backup-and-restore view model taken from the app's view-model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Resources.CustomRenderers;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupRestoreOneDrivePage : BaseContentPage
    {
        #region Constructor
        public BackupRestoreOneDrivePage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.BackupRestoreVM;
        }
        #endregion
    }
}
