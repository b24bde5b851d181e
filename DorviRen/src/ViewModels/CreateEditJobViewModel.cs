/*
 * Backs a page that creates or edits the customer details of one job. The job arrives as the
 * content of a Messenger notification and is held in localJobDetails. The bound string properties
 * read and write that object's fields directly. Every field setter recomputes bAreJobDetailsValid,
 * which only needs a non-empty job ID. Customer fields can also be filled from a device contact,
 * or from another job's data sent in a FromExistingJobDetails notification, which keeps the
 * current job ID. Saving writes the job to App.JobsDB, makes it App.SelectedJobDetails and goes
 * back one page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
	public class CreateEditJobViewModel : BaseViewModel
	{
		readonly INavigationServiceOBDELIA _navigationService;
		IUserDialogs _userDialogs;

		/// <summary>
		/// Set from the notification kind, CREATE or EDIT; this class only stores and publishes it
		/// and never branches on it.
		/// </summary>
		private CREATEOREDITTYPE _createOrEditType;
		private bool _bAreJobDetailsValid;

		private string _sPageTitle = "";

		/// <summary>
		/// Layout values: the padding picks an AppResources value by platform, with "iOS" versus
		/// every other platform, and the sizes below pass fixed base numbers through App.ScaleSize.
		/// </summary>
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
					return 0;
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

		public int iEntryFontSize
		{
			get
			{
				return App.ScaleSize(12);
			}
		}

		public int iCustomerFontSize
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

		public string sPageTitle
		{
			get
			{
				return _sPageTitle;
			}
			set
			{
				Set(ref _sPageTitle, value);
			}
		}

		public string sSelectFromDeviceContactsText
		{
			get
			{
				return "Choose from Device Contacts";
			}
		}

		public string sSelectFromExistingJobText
		{
			get
			{
				return "Choose from Existing Jobs";
			}
		}

		public string sSaveText
		{
			get
			{
				return "Save";
			}
		}

		public string sJobIDTitle
		{
			get
			{
				return "Job ID";
			}
		}

		public string sCustomerText
		{
			get
			{
				return "Customer";
			}
		}

		public string sCustomerNameTitle
		{
			get
			{
				return "Customer Name";
			}
		}

		public string sAddressLine1Title
		{
			get
			{
				return "Address Line 1";
			}
		}

		public string sAddressLine2Title
		{
			get
			{
				return "Address Line 2";
			}
		}

		public string sTownCityTitle
		{
			get
			{
				return "Town/City";
			}
		}

		public string sCountyStateProvinceTitle
		{
			get
			{
				return "County/State/Province";
			}
		}

		public string sPostcodeZipcodeTitle
		{
			get
			{
				return "Postcode/Zipcode";
			}
		}

		public string sCountryRegionTitle
		{
			get
			{
				return "Country/Region";
			}
		}

		public string sPhoneNumberTitle
		{
			get
			{
				return "Phone Number";
			}
		}

		public string sEmailTitle
		{
			get
			{
				return "Email";
			}
		}

		/// <summary>
		/// A public, writable prefix shared by all five validation messages below, so changing it
		/// changes each of them.
		/// </summary>
		public string sPleaseInput = "Please input";
		/// <summary>
		/// Built as prefix, one space, then the field title; for example "Please input" and
		/// "Customer Name" give "Please input Customer Name".
		/// </summary>
		public string sNameValidationMessage
		{
			get
			{
				return this.sPleaseInput + " " + this.sCustomerNameTitle;
			}
		}

		public string sAddress1ValidationMessage
		{
			get
			{
				return this.sPleaseInput + " " + this.sAddressLine1Title;
			}
		}

		public string sTownValidationMessage
		{
			get
			{
				return this.sPleaseInput + " " + this.sTownCityTitle;
			}
		}

		public string sPostcodeValidationMessage
		{
			get
			{
				return this.sPleaseInput + " " + this.sPostcodeZipcodeTitle;
			}
		}

		public string sEmailValidationMessage
		{
			get
			{
				return this.sPleaseInput + " " + this.sEmailTitle;
			}
		}

		public string sIndicatesRequiredFieldsText
		{
			get
			{
				return "* Indicates Required Fields";
			}
		}

		public CREATEOREDITTYPE CreateOrEditType
		{
			get
			{
				return _createOrEditType;
			}
			set
			{
				Set(ref _createOrEditType, value);
			}
		}

		/// <summary>
		/// The job being edited. Every customer-field binding reads and writes this object, and
		/// both a Messenger notification and the save callback can replace it with another
		/// instance.
		/// </summary>
		public JobModel localJobDetails = new JobModel();

		// Bindings
		public string sJobID
		{
			get
			{
				return localJobDetails.sJobID;
			}
			set
			{
				// Only a real change writes the model, raises PropertyChanged and re-runs
				// validation, so binding back the same value does nothing; every field setter
				// below follows this pattern.
				if (localJobDetails.sJobID != value)
				{
					localJobDetails.sJobID = value;
					RaisePropertyChanged(nameof(sJobID));
					// Validation re-runs on every change and only looks at the job ID; for
					// example, typing "J1" into an empty ID turns bAreJobDetailsValid from false
					// to true.
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerName
		{
			get
			{
				return localJobDetails.sCustomerName;
			}
			set
			{
				if (localJobDetails.sCustomerName != value)
				{
					localJobDetails.sCustomerName = value;
					RaisePropertyChanged(nameof(sCustomerName));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerAddress1
		{
			get
			{
				return localJobDetails.sCustomerAddress1;
			}
			set
			{
				if (localJobDetails.sCustomerAddress1 != value)
				{
					localJobDetails.sCustomerAddress1 = value;
					RaisePropertyChanged(nameof(sCustomerAddress1));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerAddress2
		{
			get
			{
				return localJobDetails.sCustomerAddress2;
			}
			set
			{
				if (localJobDetails.sCustomerAddress2 != value)
				{
					localJobDetails.sCustomerAddress2 = value;
					RaisePropertyChanged(nameof(sCustomerAddress2));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerTown
		{
			get
			{
				return localJobDetails.sCustomerTown;
			}
			set
			{
				if (localJobDetails.sCustomerTown != value)
				{
					localJobDetails.sCustomerTown = value;
					RaisePropertyChanged(nameof(sCustomerTown));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerCounty
		{
			get
			{
				return localJobDetails.sCustomerCounty;
			}
			set
			{
				if (localJobDetails.sCustomerCounty != value)
				{
					localJobDetails.sCustomerCounty = value;
					RaisePropertyChanged(nameof(sCustomerCounty));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerPostcode
		{
			get
			{
				return localJobDetails.sCustomerPostcode;
			}
			set
			{
				if (localJobDetails.sCustomerPostcode != value)
				{
					localJobDetails.sCustomerPostcode = value;
					RaisePropertyChanged(nameof(sCustomerPostcode));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerCountry
		{
			get
			{
				return localJobDetails.sCustomerCountry;
			}
			set
			{
				if (localJobDetails.sCustomerCountry != value)
				{
					localJobDetails.sCustomerCountry = value;
					RaisePropertyChanged(nameof(sCustomerCountry));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerPhoneNumber
		{
			get
			{
				return localJobDetails.sCustomerPhoneNumber;
			}
			set
			{
				if (localJobDetails.sCustomerPhoneNumber != value)
				{
					localJobDetails.sCustomerPhoneNumber = value;
					RaisePropertyChanged(nameof(sCustomerPhoneNumber));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		public string sCustomerEmails
		{
			get
			{
				return localJobDetails.sCustomerEmails;
			}
			set
			{
				if (localJobDetails.sCustomerEmails != value)
				{
					localJobDetails.sCustomerEmails = value;
					RaisePropertyChanged(nameof(sCustomerEmails));
					bAreJobDetailsValid = CheckJobDetailsAreValid();
				}
			}
		}

		/// <summary>
		/// Published result of CheckJobDetailsAreValid. It is refreshed by every field setter and
		/// by OnAppearing, but not when a notification swaps localJobDetails.
		/// </summary>
		public bool bAreJobDetailsValid
		{
			get
			{
				return _bAreJobDetailsValid;
			}
			set
			{
				Set(ref _bAreJobDetailsValid, value);
			}
		}

		const string emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
		/// <summary>
		/// Valid means only that sJobID is neither null nor empty; no other field is checked here.
		/// </summary>
		private bool CheckJobDetailsAreValid()
		{
			if (string.IsNullOrEmpty(sJobID))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Removing and re-adding the type registration in SimpleIoc drops the cached instance, so
		/// the next resolution from the container builds a new view model with a new JobModel.
		/// </summary>
		public override void OnPopAsync(Page page)
		{
			//Unregister
			SimpleIoc.Default.Unregister<CreateEditJobViewModel>();

			//Re-Register
			SimpleIoc.Default.Register<CreateEditJobViewModel>();

			Cleanup();
		}

		public CreateEditJobViewModel(
			INavigationServiceOBDELIA navigationService,
			IUserDialogs userDialogs) : base(null)
		{
			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			this._userDialogs = userDialogs;

			// Listens for NotificationMessage<JobModel> on Messenger.Default and branches on the
			// notification string; any other string is ignored.
			Messenger.Default.Register<NotificationMessage<JobModel>>(this, message =>
			{
				if (message.Notification == "CreateJobDetails")
				{
					// Create and edit differ here only in the mode and the page title; both take
					// the message content as the job and republish all bindings.
					CreateOrEditType = CREATEOREDITTYPE.CREATE;
					sPageTitle = "Create Job Details";

					// Assigning the field bypasses the property setters, so nothing is raised
					// until RefreshScreenData below, and bAreJobDetailsValid is not recomputed
					// here.
					this.localJobDetails = message.Content;

					this.RefreshScreenData();
				}
				else if (message.Notification == "EditJobDetails")
				{
					CreateOrEditType = CREATEOREDITTYPE.EDIT;
					sPageTitle = "Edit Job Details";

					this.localJobDetails = message.Content;

					this.RefreshScreenData();
				}
				else if (message.Notification == "FromExistingJobDetails")
				{
					// The on-screen ID is read before the replacement, which would otherwise lose
					// it. The message content then becomes the job, with its item ID, closed flag
					// and sign-off name and signature cleared, so only its remaining fields carry
					// over.
					string currentJobID = this.localJobDetails.sJobID;
					this.localJobDetails = message.Content;

					this.localJobDetails.sJobID = currentJobID;
					this.localJobDetails.guidItemID = Guid.Empty;
					this.localJobDetails.bJobClosed = false;
					this.localJobDetails.sSignedOffName = "";
					this.localJobDetails.sSignedOffSignatureData = "";

					this.RefreshScreenData();
				}
			});
		}

		/// <summary>
		/// Validation runs against the current localJobDetails, including one installed by a
		/// notification, since the notification handler does not validate.
		/// </summary>
		public override void OnAppearing()
		{
			base.OnAppearing();

			//Check JobDetails are valid
			bAreJobDetailsValid = CheckJobDetailsAreValid();

			RefreshScreenData();
		}

		/// <summary>
		/// Raises PropertyChanged for the title and all ten field bindings so the view re-reads
		/// them after localJobDetails is swapped; validity and mode are left as they are.
		/// </summary>
		public void RefreshScreenData()
		{
			RaisePropertyChanged(nameof(sPageTitle));

			RaisePropertyChanged(nameof(sJobID));
			RaisePropertyChanged(nameof(sCustomerName));
			RaisePropertyChanged(nameof(sCustomerAddress1));
			RaisePropertyChanged(nameof(sCustomerAddress2));
			RaisePropertyChanged(nameof(sCustomerTown));
			RaisePropertyChanged(nameof(sCustomerCounty));
			RaisePropertyChanged(nameof(sCustomerPostcode));
			RaisePropertyChanged(nameof(sCustomerCountry));
			RaisePropertyChanged(nameof(sCustomerPhoneNumber));
			RaisePropertyChanged(nameof(sCustomerEmails));
		}

		public RelayCommand OnSelectContactButtonClicked
		{
			get
			{
				// Each read of the property builds a new RelayCommand. The async lambda runs as
				// async void, so the command returns before the permission prompt or picker
				// finishes.
				return new RelayCommand(async () =>
				{
					// Any exception from the permission request, the picker or the field
					// assignments is caught and dropped, so fields already assigned before it keep
					// their new values.
					try
					{
						var permissionsStatus = await PermissionsHelper.CheckAndRequestContactsPermission();
						// If contacts permission is anything other than Granted, the command ends
						// without a message.
						if (permissionsStatus == PermissionStatus.Granted)
						{
							DeviceContact contact = null;

							contact = await ContactsHelper.PickDeviceContact();
							if (contact != null)
							{
								// Assigning through the properties rather than the model means
								// each value raises PropertyChanged and re-runs validation.
								sCustomerName = contact.DisplayName;


								// Only the first address, phone and email are used. An empty list
								// leaves its fields untouched, so earlier values remain.
								if (contact.Addresses.Count > 0)
								{
									sCustomerAddress1 = contact.Addresses[0].Street;
									sCustomerAddress2 = contact.Addresses[0].Neighborhood;
									sCustomerTown = contact.Addresses[0].City;
									sCustomerCounty = contact.Addresses[0].Region;
									sCustomerPostcode = contact.Addresses[0].Postcode;
									sCustomerCountry = contact.Addresses[0].Country;
								}

								if (contact.Phones.Count > 0)
								{
									sCustomerPhoneNumber = contact.Phones[0].PhoneNumber;
								}

								if (contact.Emails.Count > 0)
								{
									sCustomerEmails = contact.Emails[0].EmailAddress;
								}
							}
							else
							{
								// A null from the picker shows an alert; the existing fields are
								// not cleared.
								await this._userDialogs.AlertAsync("No Contact selected", "OK");
							}
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		public RelayCommand OnSelectFromExistingJobButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					// Only opens SelectJobPage; this command changes no job data.
					await _navigationService.NavigateToAsync("SelectJobPage", true);
				});
			}
		}

		public RelayCommand OnSaveButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await SaveJobDetailsAsync();
				});
			}
		}

		public async Task<bool> SaveJobDetailsAsync()
		{
			// When the job ID is empty, an alert is shown and false is returned; nothing is saved
			// and the page stays open.
			if (!CheckJobDetailsAreValid())
			{
				await this._userDialogs.AlertAsync("Please fill in the missing fields", "Missing Fields");
				return false;
			}

			//Save the Job to the Database
			App.JobsDB.SaveUpdateItem(localJobDetails, (toUpdate) =>
			{
				// The database callback passes an item that replaces localJobDetails.
				// App.SelectedJobDetails is assigned after the save call, so if the callback has
				// run by then, the replacement is what gets selected.
				localJobDetails = toUpdate;
			});

			//Make the saved job the selected one
			App.SelectedJobDetails = localJobDetails;

			// Goes back through OnBackButtonClicked, so the base handling runs first and then one
			// page is popped.
			OnBackButtonClicked();

			return true;
		}

		//Back Button
		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();
			_navigationService.GoBackXPagesAsync(1);
		}
	}
}
