using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    /// <summary>
    /// Page runs when opening a closed job. Can be viewed locally, or from a downloaded record from back office. This is accessed from the Job List, Find Job &amp; Download Closed Job page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewClosedJobPage : BaseContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewClosedJobPage()
        {
            // Builds the controls declared in ViewClosedJobPage.xaml; their bindings, such as the
            // reports button's visibility, take values once BindingContext is assigned below.
            InitializeComponent();       
            
            //Set the BindingContext to the ViewModel
            BindingContext = App.VMLocator.ViewClosedJobVM;
        }
    }
}
