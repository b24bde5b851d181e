/*
 * Backs a prompt page with a single command, which opens EngineerDetailsPage, along with a grid
 * padding chosen by platform and sizes scaled through App.ScaleSize. It holds no data of its own,
 * and the back button pops one page.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Forms;

using DorviRen.Utilities.Helpers;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Navigation;

namespace DorviRen.ViewModels
{
	public class EngineerPromptViewModel : BaseViewModel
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

		public int iMargin
		{
			get
			{
				return App.ScaleSize(4);
			}
		}

		public int iPadding
		{
			get
			{
				return App.ScaleSize(15);
			}
		}

		public int iCornerRadius
		{
			get
			{
				return App.ScaleSize(15);
			}
		}

		public int iBorderWidth
		{
			get
			{
				return App.ScaleSize(1);
			}
		}

		/// <summary>
		/// Removing and re-adding the SimpleIoc registration makes the next resolution from the
		/// container create a new instance.
		/// </summary>
		public override void OnPopAsync(Page page)
		{
			//Unregister
			SimpleIoc.Default.Unregister<EngineerPromptViewModel>();

			//Re-Register
			SimpleIoc.Default.Register<EngineerPromptViewModel>();

			Cleanup();
		}

		public EngineerPromptViewModel(INavigationServiceOBDELIA navigationService) : base(null)
		{
			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
		}

		/// <summary>
		/// A new command is built on each read of this property.
		/// </summary>
		public RelayCommand OnEditEngineerDetailsButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await _navigationService.NavigateToAsync("EngineerDetailsPage", true);
				});
			}
		}

		//Back Button
		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();
			_navigationService.GoBackXPagesAsync(1);
		}
	}
}
