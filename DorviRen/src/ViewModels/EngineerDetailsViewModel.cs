/*
 * Backs the engineer details page. Its text bindings read and write fields of the shared
 * App.SettingsData object directly, so edits change the in-memory settings at once and are
 * persisted only by SaveEngineerDetails. The signature lives on the attached page, reached through
 * viewModelPage: OnAppearing restores the stored points to it, and saving reads the points and box
 * rectangle back and serializes them as JSON into sEngineerSignatureData. Validity needs a name
 * and at least one signature point. After a save, the save command goes back one page, or two when
 * bCalledFromCompanySaveButton is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Messaging;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Essentials;

using DorviRen.Utilities.Helpers;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using DorviRen.Interfaces;

namespace DorviRen.ViewModels
{
	public class EngineerDetailsViewModel : BaseViewModel
	{
		readonly INavigationServiceOBDELIA _navigationService;
		readonly IUserDialogs _userDialogs;

		/// <summary>
		/// Set from outside this class. When it is true, the save command goes back two pages
		/// instead of one and then resets the flag, so it applies to a single save.
		/// </summary>
		public bool bCalledFromCompanySaveButton = false;

		/// <summary>
		/// The page that holds the signature pad. It may be null; validation then sees no points
		/// and OnAppearing skips restoring them.
		/// </summary>
		public IViewModelPage viewModelPage { get; set; }

		public string sPageTitle
		{
			get
			{
				return "Engineer Details";
			}
		}

		public string sNameTitle
		{
			get
			{
				return "Name:";
			}
		}

		public string sNameValidationMessage
		{
			get
			{
				return "Please input Name";
			}
		}

		public string sPhoneNumberTitle
		{
			get
			{
				return "Phone Number:";
			}
		}

		public string sGasSafeRegNoTitle
		{
			get
			{
				return "Gas Safe Reg No:";
			}
		}

		public string sIDCardNoTitle
		{
			get
			{
				return "ID Card No:";
			}
		}

		public string sOFTECRegNoTitle
		{
			get
			{
				return "OFTEC Reg No:";
			}
		}

		public string sTouchHereToClearTitle
		{
			get
			{
				return "Touch here to Clear";
			}
		}

		public string sSaveText
		{
			get
			{
				return "Save";
			}
		}

		public string sSignatureText
		{
			get
			{
				return "Signature:";
			}
		}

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

		public int iBelowButtonPadding
		{
			get
			{
				if (Device.RuntimePlatform == "iOS")
				{
					return App.ScaleSize(20);
				}
				else
				{
					return App.ScaleSize(10);
				}
			}
		}

		public int iButtonFontSize
		{
			get
			{
				return App.ScaleSize(10);
			}
		}

		public int iTitleFontSize
		{
			get
			{
				return App.ScaleSize(12);
			}
		}

		public int iEntryFontSize
		{
			get
			{
				return App.ScaleSize(12);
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

		// Bindings
		public string sEngineerName
		{
			get
			{
				return App.SettingsData.sEngineerName;
			}
			set
			{
				// Writes straight into the app-wide App.SettingsData, so a change is visible
				// elsewhere before any save; every setter below follows this pattern and
				// re-validates.
				if (App.SettingsData.sEngineerName != value)
				{
					App.SettingsData.sEngineerName = value;
					RaisePropertyChanged(nameof(sEngineerName));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		public string sEngineerPhoneNumber
		{
			get
			{
				return App.SettingsData.sEngineerPhoneNumber;
			}
			set
			{
				if (App.SettingsData.sEngineerPhoneNumber != value)
				{
					App.SettingsData.sEngineerPhoneNumber = value;
					RaisePropertyChanged(nameof(sEngineerPhoneNumber));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		public string sEngineerGasSafeRegNo
		{
			get
			{
				return App.SettingsData.sEngineerGasSafeRegNo;
			}
			set
			{
				if (App.SettingsData.sEngineerGasSafeRegNo != value)
				{
					App.SettingsData.sEngineerGasSafeRegNo = value;
					RaisePropertyChanged(nameof(sEngineerGasSafeRegNo));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		public string sEngineerIDCardNo
		{
			get
			{
				return App.SettingsData.sEngineerIDCardNo;
			}
			set
			{
				if (App.SettingsData.sEngineerIDCardNo != value)
				{
					App.SettingsData.sEngineerIDCardNo = value;
					RaisePropertyChanged(nameof(sEngineerIDCardNo));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		public string sEngineerOFTECRegNo
		{
			get
			{
				return App.SettingsData.sEngineerOFTECRegNo;
			}
			set
			{
				if (App.SettingsData.sEngineerOFTECRegNo != value)
				{
					App.SettingsData.sEngineerOFTECRegNo = value;
					RaisePropertyChanged(nameof(sEngineerOFTECRegNo));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		public string sEngineerSignatureData
		{
			get
			{
				return App.SettingsData.sEngineerSignatureData;
			}
			set
			{
				if (App.SettingsData.sEngineerSignatureData != value)
				{
					App.SettingsData.sEngineerSignatureData = value;
					RaisePropertyChanged(nameof(sEngineerSignatureData));
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				}
			}
		}

		/// <summary>
		/// True only when the configured location is LOCATION.UNITEDKINGDOM.
		/// </summary>
		public bool bOnlyForUK
		{
			get
			{
				if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
				{
					return true;
				}
				return false;
			}
		}

		private bool _bAreEngineersDetailsValid = false;
		public bool bAreEngineersDetailsValid
        {
            get
            {
				return _bAreEngineersDetailsValid;
			}
			set
            {
				Set(ref _bAreEngineersDetailsValid, value);
			}
        }

		/// <summary>
		/// Signature content: version, point list and box rectangle. OnAppearing replaces it from
		/// the stored JSON, and SaveEngineerDetails fills it in before serializing it.
		/// </summary>
		public SignatureModel signatureDataEngineer = new SignatureModel();

		/// <summary>
		/// Reads the points from the page on each call, because they are not held in any bound
		/// property. An empty name or zero points gives false; for example, a name with a blank pad
		/// is invalid.
		/// </summary>
		bool CheckEngineerDetailsAreValidLocal()
		{
			// The point list comes from the page; if no page is attached the list is null and is
			// treated as having no points.
			var pointsArray = this.viewModelPage?.GetSignaturePoints().ToList();
			//If no name entered
			if (string.IsNullOrEmpty(sEngineerName) || (pointsArray?.Count ?? 0) == 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		//--------------------------------------------------
		//Public Methods
		//--------------------------------------------------

		public override void OnPopAsync(Page page)
		{
			//Unregister
			SimpleIoc.Default.Unregister<EngineerDetailsViewModel>();

			//Re-Register
			SimpleIoc.Default.Register<EngineerDetailsViewModel>();

			Cleanup();
		}

		public EngineerDetailsViewModel(
			INavigationServiceOBDELIA navigationService,
			IUserDialogs userDialogs) : base(null)
		{
			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			_userDialogs = userDialogs;
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
			// bBusy is raised to true and back to false around the synchronous signature restore
			// below.
			this.bBusy = true;

			if (!string.IsNullOrEmpty(sEngineerSignatureData))
			{
				// The stored JSON becomes the SignatureModel. A null result, as from the JSON
				// literal null, falls back to an empty model, as does an empty stored string.
				signatureDataEngineer = JsonConvert.DeserializeObject<SignatureModel>(sEngineerSignatureData);
				if (signatureDataEngineer == null)
				{
					signatureDataEngineer = new SignatureModel();
				}
			}
			else
			{
				signatureDataEngineer = new SignatureModel();
			}
			// Points are pushed to the page before validation runs, because validation reads them
			// back from the page.
			viewModelPage?.SetSignaturePoints(signatureDataEngineer.pointsArray);

			this.bBusy = false;
			this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
		}

		private bool _bBusy;
		public bool bBusy
		{
			get
			{
				return _bBusy;
			}
			set
			{
				Set(ref _bBusy, value);
			}
		}

		//--------------------------------------------------
		//Save Method
		//--------------------------------------------------
		public async Task<bool> SaveEngineerDetails()
		{
			// Returns false after an alert if the name is empty or there are no points; the
			// settings database is not written, though setter edits already sit in
			// App.SettingsData.
			if (!CheckEngineerDetailsAreValidLocal())
			{
				await this._userDialogs.AlertAsync("Please fill in the missing fields", "Missing Fields");
				return false;
			}

			//Signature Version 1

			//Save Signature Version
			this.signatureDataEngineer.iSignatureVersion = 1;

			//Save Signature Points
			this.signatureDataEngineer.pointsArray = this.viewModelPage?.GetSignaturePoints().ToList();

			//Save Signature Box Rect
			this.signatureDataEngineer.rectSignatureBox = this.viewModelPage?.GetSignatureBoxRect() ?? new Rectangle();

			//Save Signature Data
			this.sEngineerSignatureData = "";
			// Clearing first means this assignment always differs from the stored value, since
			// serialization yields non-empty text, so the setter raises its notification even when
			// the JSON is unchanged.
			this.sEngineerSignatureData = JsonConvert.SerializeObject(this.signatureDataEngineer);

			//Save the Settings to the Database
			App.SettingsDB.SaveUpdateItem(App.SettingsData, (toUpdate) =>
			{
				// The callback's item replaces the global App.SettingsData, which every binding in
				// this class reads from.
				App.SettingsData = toUpdate;
			});

			return true;
		}

		//Save Button
		public RelayCommand OnSaveButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					// Navigation happens only when the save succeeds; a failed validation leaves
					// the page open.
					if (await this.SaveEngineerDetails())
					{
						if (!this.bCalledFromCompanySaveButton)
						{
							await _navigationService.GoBackXPagesAsync(1);
						}
						else
						{
							// The flag is reset before two pages are popped, so a later save from
							// this instance goes back one page again.
							this.bCalledFromCompanySaveButton = false;
							await _navigationService.GoBackXPagesAsync(2);
						}
					}
				});
			}
		}

		public RelayCommand OnStrokeCompleted
		{
			get
			{
				return new RelayCommand(() =>
				{
					// Completing a stroke changes the page's points without touching any property,
					// so validation is re-run here; clearing is handled the same way below.
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
				});
			}
		}

		public RelayCommand OnClearedClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					this.bAreEngineersDetailsValid = this.CheckEngineerDetailsAreValidLocal();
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
