/*
 * Code-behind that hands this page's list control to the shared vacuum gauge reading view model
 * and records each tapped item as its selection.
 */
using DorviRen.Models.VacuumgaugeModels;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeDataListPage : BaseContentPage
    {
        public VacuumgaugeDataListPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named list field.
            App.VMLocator.VacuumgaugeReadingVM.dataList = list;
        }

        private void list_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item of another type becomes null through the as cast.
            App.VMLocator.VacuumgaugeReadingVM.VacuumSelectModel = e.Item as VacuumDataListModel;
        }
    }
}
