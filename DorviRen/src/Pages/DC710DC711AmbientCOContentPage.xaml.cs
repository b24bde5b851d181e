/*
 * Builds the page from its compiled XAML, then binds it to the reading view model that
 * App.VMLocator supplies.
 */
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using DorviRen.Resources;
using Rg.Plugins.Popup.Extensions;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC710DC711AmbientCOContentPage : BaseContentPage
    {

        public DC710DC711AmbientCOContentPage()
        {

            InitializeComponent();
            // Controls created by InitializeComponent inherit this context, so their bindings
            // resolve against that view model.
            BindingContext = App.VMLocator.DC710DC711ReadingVM;
        }
    }
}
