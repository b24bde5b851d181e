/*
 * Binds the page to the shared pipe sizing view model, hands it the page's Stack layout to
 * initialise, and on each appearance sets the pipe runs list height to 200 when runs exist.
 */
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;


using DorviRen.Models;
using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class PipeSizingMultiPage : BaseContentPage
    {
        public PipeSizingMultiPage()
        {
            InitializeComponent();

            PipeSizingPageViewModel viewmodel = App.VMLocator.PipeSizingPageVM;
            this.BindingContext = viewmodel;
            viewmodel.HeightStackLayout = Stack;
            viewmodel.InitialiseStackLayOut();
        }

        protected override void OnAppearing()
        {
            // With no pipe runs, the list height is left unchanged.
            if (App.VMLocator.PipeSizingPageVM.PipeRuns.Count > 0)
            {
                App.VMLocator.PipeSizingPageVM.pipeRunsListHeightRequest = 200d;
                // Raising the change by name makes bindings re-read the new height.
                App.VMLocator.PipeSizingPageVM.RaisePropertyChanged("pipeRunsListHeightRequest");
            }
        }
    }
}
