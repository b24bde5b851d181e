/*
 * Supports a prompt page whose one action opens "CompanyDetailsPage". It also supplies platform
 * padding and ScaleSize-based layout values. On pop, it re-registers itself in SimpleIoc so the
 * next lookup gets a fresh instance.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class CompanyPromptViewModel : BaseViewModel
    {
        private INavigationServiceOBDELIA _navigationService;



        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }

        public int iMargin { get { return App.ScaleSize(4); } }
        public int iPadding { get { return App.ScaleSize(15); } }
        public int iCornerRadius { get { return App.ScaleSize(15); } }
        public int iBorderWidth { get { return App.ScaleSize(1); } }

        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<CompanyPromptViewModel>();
            SimpleIoc.Default.Register<CompanyPromptViewModel>();
            Cleanup();
        }


        /// <summary>
        /// Throws if no navigation service is given; the base receives null.
        /// </summary>
        public CompanyPromptViewModel(INavigationServiceOBDELIA navigationService) : base(null)
        {            
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));            
        }



        /// <summary>
        /// Pushes the company details page, which saves its own data; this view model keeps no
        /// state about the result.
        /// </summary>
        public RelayCommand OnEditCompanyDetailsButtonClicked => new RelayCommand(async () =>
        {
            await _navigationService.NavigateToAsync("CompanyDetailsPage", true);
        });






        public override void OnAppearing()
        {
            base.OnAppearing();
        }


        /// <summary>
        /// After the base handling, pops exactly one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            _navigationService.GoBackXPagesAsync(1);
        }









    }
}
