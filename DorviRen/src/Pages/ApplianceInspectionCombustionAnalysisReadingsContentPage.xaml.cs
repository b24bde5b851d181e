using System.Linq;
using DorviRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ApplianceInspectionCombustionAnalysisReadingsContentPage is the page that allows the user to record the readings from the combustion
// analyser while testing for FGAs
namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplianceInspectionCombustionAnalysisReadingsContentPage : BaseContentPage
    {
        public ApplianceInspectionCombustionAnalysisReadingsContentPage()
        {
            InitializeComponent();

            // Every XAML binding on this page, including the readings, commands and button states,
            // resolves against ApplianceInspectionVM.
            this.BindingContext = App.VMLocator.ApplianceInspectionVM;
        }
    }
}
