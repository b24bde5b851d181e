/*
 * Edits the company details held in the shared App.SettingsData object. Each bound field writes
 * straight into that object, raises its own change notification and re-runs
 * DetailsCheckHelper.CheckCompanyDetailsAreValid to refresh bAreCompanyDetailsValid. Edits
 * therefore change App.SettingsData at once, while SaveCompanyDetailsAsync persists them through
 * App.SettingsDB only when the check passes. The save, engineer-details, set-logo and clear-logo
 * commands all call SaveCompanyDetailsAsync first and stop when it returns false. Fields can also
 * be filled from a device contact, and the logo is kept as a byte array and shown through an
 * ImageSource.
 */
using System;
using System.IO;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Plugin.Media;
using Plugin.Media.Abstractions;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class CompanyDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefix for the validation texts below; for example, sNameValidationMessage reads "Please
        /// input Company Name".
        /// </summary>
        public string sPleaseInput = "Please input";

        #region properties~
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

        /// <summary>
        /// iOS gets no extra padding under buttons; other platforms get a scaled 10.
        /// </summary>
        public int iBelowButtonPadding { get { if (Device.RuntimePlatform == "iOS") { return 0; } else { return App.ScaleSize(10); } } }
        public int iButtonFontSize { get { return App.ScaleSize(10); } }
        public int iEntryFontSize { get { return App.ScaleSize(12); } }
        public int iMargin { get { return App.ScaleSize(4); } }
        public int iPadding { get { return App.ScaleSize(15); } }
        public int iCornerRadius { get { return App.ScaleSize(15); } }
        public int iBorderWidth { get { return App.ScaleSize(1); } }

        public string sPageTitle { get { return "Company Details"; } }
        public string sSelectFromDeviceContactsText { get { return "Choose from Device Contacts"; } }
        public string sSaveText { get { return "Save"; } }
        public string sCompanyNameTitle { get { return "Company Name"; } }
        public string sAddressLine1Title { get { return "Address Line 1"; } }
        public string sAddressLine2Title { get { return "Address Line 2"; } }
        public string sTownCityTitle { get { return "Town/City"; } }
        public string sCountyStateProvinceTitle { get { return "County/State/Province"; } }
        public string sPostcodeZipcodeTitle { get { return "Postcode/Zipcode"; } }
        public string sCountryRegionTitle { get { return "Country/Region"; } }
        public string sPhoneNumberTitle { get { return "Phone Number"; } }
        public string sEmailTitle { get { return "Email"; } }
        public string sNameValidationMessage { get { return sPleaseInput + " " + sCompanyNameTitle; } }
        public string sAddress1ValidationMessage { get { return sPleaseInput + " " + sAddressLine1Title; } }
        public string sTownValidationMessage { get { return sPleaseInput + " " + sTownCityTitle; } }
        public string sPostcodeValidationMessage { get { return sPleaseInput + " " + sPostcodeZipcodeTitle; } }
        public string sEmailValidationMessage { get { return sPleaseInput + " " + sEmailTitle; } }
        public string sIndicatesRequiredFieldsText { get { return "Indicates Required Fields"; } }
        public string sEditEngineerDetailsText { get { return "Edit Engineer Details"; } }
        /// <summary>
        /// The "\r\n" splits each logo button label over two lines.
        /// </summary>
        public string sSetLogoText { get { return "Set\r\nLogo"; } }
        public string sClearLogoText { get { return "Clear\r\nLogo"; } }







        /// <summary>
        /// Each field setter follows the same pattern: skip an unchanged value, write it into
        /// App.SettingsData, raise the change, then recompute validity over the whole settings
        /// object. Setting one field can therefore flip bAreCompanyDetailsValid because of other
        /// fields.
        /// </summary>
        public string sCompanyName { get { return App.SettingsData.sCompanyName; } set { if (App.SettingsData.sCompanyName != value) { App.SettingsData.sCompanyName = value; RaisePropertyChanged("sCompanyName"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyAddress1 { get { return App.SettingsData.sCompanyAddress1; } set { if (App.SettingsData.sCompanyAddress1 != value) { App.SettingsData.sCompanyAddress1 = value; RaisePropertyChanged("sCompanyAddress1"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyAddress2 { get { return App.SettingsData.sCompanyAddress2; } set { if (App.SettingsData.sCompanyAddress2 != value) { App.SettingsData.sCompanyAddress2 = value; RaisePropertyChanged("sCompanyAddress2"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyTown { get { return App.SettingsData.sCompanyTown; } set { if (App.SettingsData.sCompanyTown != value) { App.SettingsData.sCompanyTown = value; RaisePropertyChanged("sCompanyTown"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyCounty { get { return App.SettingsData.sCompanyCounty; } set { if (App.SettingsData.sCompanyCounty != value) { App.SettingsData.sCompanyCounty = value; RaisePropertyChanged("sCompanyCounty"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyPostcode { get { return App.SettingsData.sCompanyPostcode; } set { if (App.SettingsData.sCompanyPostcode != value) { App.SettingsData.sCompanyPostcode = value; RaisePropertyChanged("sCompanyPostcode"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyCountry { get { return App.SettingsData.sCompanyCountry; } set { if (App.SettingsData.sCompanyCountry != value) { App.SettingsData.sCompanyCountry = value; RaisePropertyChanged("sCompanyCountry"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyPhoneNumber { get { return App.SettingsData.sCompanyPhoneNumber; } set { if (App.SettingsData.sCompanyPhoneNumber != value) { App.SettingsData.sCompanyPhoneNumber = value; RaisePropertyChanged("sCompanyPhoneNumber"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        public string sCompanyEmails { get { return App.SettingsData.sCompanyEmails; } set { if (App.SettingsData.sCompanyEmails != value) { App.SettingsData.sCompanyEmails = value; RaisePropertyChanged("sCompanyEmails"); bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData); } } }
        /// <summary>
        /// Returns null when no logo bytes are stored. Otherwise the stream factory makes a new
        /// MemoryStream over the captured array on each call, so the image can be loaded more than
        /// once. A new ImageSource is built on every read, which is why the logo commands raise
        /// "imageLogoPng" after changing the bytes.
        /// </summary>
        public ImageSource imageLogoPng
        {
            get
            {
                if (App.SettingsData.byteArrayCompanyLogoPng != null)
                {
                    byte[] bytearray = App.SettingsData.byteArrayCompanyLogoPng;

                    return ImageSource.FromStream(() => new MemoryStream(bytearray));
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Kept in step by every field setter and by OnAppearing.
        /// </summary>
        bool _bAreCompanyDetailsValid;
        public bool bAreCompanyDetailsValid { get { return _bAreCompanyDetailsValid; } set { Set(ref _bAreCompanyDetailsValid, value); } }
        #endregion


        #region services / commands
        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;

        #endregion






        #region constructor

        /// <summary>
        /// Re-registering the type in SimpleIoc means a later lookup builds a new instance instead
        /// of reusing this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<CompanyDetailsViewModel>();
            SimpleIoc.Default.Register<CompanyDetailsViewModel>();
            Cleanup();
        }


        /// <summary>
        /// The navigation service is required and throws when null; the base receives null.
        /// </summary>
        public CompanyDetailsViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _userDialogs = userDialogs;
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));                        
        }
        #endregion







        /// <summary>
        /// Recomputes validity from App.SettingsData as it stands when the page appears.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            bAreCompanyDetailsValid = DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData);
        }



        /// <summary>
        /// When the check fails, shows an alert and returns false without saving. Otherwise it
        /// hands App.SettingsData to SettingsDB.SaveUpdateItem and returns true once that call
        /// returns.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveCompanyDetailsAsync()
        {
            if (!DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData))
            {
                await _userDialogs.AlertAsync("Please fill in the missing fields", "Missing Fields");
                return false;
            }
            else
            {
                // The callback replaces the shared App.SettingsData with the value SaveUpdateItem
                // passes back.
                App.SettingsDB.SaveUpdateItem(App.SettingsData, (value) =>
                {
                    App.SettingsData = value;
                });
                return true;
            }
        }



        /// <summary>
        /// Fills the company fields from a contact the user picks. If contacts permission is not
        /// granted, the command returns without a message. Any exception ends the command without a
        /// message.
        /// </summary>
        public RelayCommand OnSelectContactButtonClicked => new RelayCommand(async () =>
        {
            try
            {
                var iStatus = await PermissionsHelper.CheckAndRequestContactsPermission();
                
                if (iStatus != PermissionStatus.Granted) 
                {                    
                    return;
                }

                // Nothing is saved here; the picked values only go through the field setters, so
                // the user still has to press Save.
                DeviceContact objDeviceContact = null;
                objDeviceContact = await ContactsHelper.PickDeviceContact();

                if (objDeviceContact != null)
                {                        
                    // Only the first address, phone and email are used; fields with no matching
                    // entry (a person has no company name) keep their old values.
                    if (!String.IsNullOrEmpty(objDeviceContact.CompanyName))
                    {
                        sCompanyName = objDeviceContact.CompanyName;
                    }

                    // All six address parts come from the first address, including empty or null
                    // parts, which overwrite what was there. Each assignment also re-runs the
                    // validity check.
                    if (objDeviceContact.Addresses.Count > 0)
                    {                            
                        sCompanyAddress1 = objDeviceContact.Addresses[0].Street;
                        sCompanyAddress2 = objDeviceContact.Addresses[0].Neighborhood;
                        sCompanyTown = objDeviceContact.Addresses[0].City;
                        sCompanyCounty = objDeviceContact.Addresses[0].Region;
                        sCompanyPostcode = objDeviceContact.Addresses[0].Postcode;
                        sCompanyCountry = objDeviceContact.Addresses[0].Country;
                    }

                    // Only the first phone number and the first email are taken.
                    if (objDeviceContact.Phones.Count > 0)
                    {                            
                        sCompanyPhoneNumber = objDeviceContact.Phones[0].PhoneNumber;
                    }

                    if(objDeviceContact.Emails.Count > 0)
                    {
                        sCompanyEmails = objDeviceContact.Emails[0].EmailAddress;
                    }
                }
                else
                {
                    await _userDialogs.AlertAsync("No Contact selected", "OK");
                }
            }
            catch (Exception)
            {
            }
        });






        /// <summary>
        /// Saves, then branches on the engineer name. An exactly empty name marks EngineerDetailsVM
        /// as called from this button and opens the engineer page; any other value, including null,
        /// goes back one page. Nothing happens if the save fails validation.
        /// </summary>
        public RelayCommand OnSaveButtonClicked => new RelayCommand(async () =>
        {
            if (await SaveCompanyDetailsAsync())
            {
                if(App.SettingsData.sEngineerName == "")
                {
                    App.VMLocator.EngineerDetailsVM.bCalledFromCompanySaveButton = true;
                    await _navigationService.NavigateToAsync("EngineerDetailsPage", true);
                }
                else
                {
                    _navigationService.GoBackXPagesAsync(1);
                }
            }
        });



        /// <summary>
        /// The details must save successfully before the engineer page opens.
        /// </summary>
        public RelayCommand OnEditEngineerDetailsButtonClicked => new RelayCommand(async () =>
        {
            if (await SaveCompanyDetailsAsync())
            {
                await _navigationService.NavigateToAsync("EngineerDetailsPage", true);
            }
        });





        /// <summary>
        /// The current details must pass validation and save before a logo can be picked. A device
        /// that cannot pick photos shows an alert and stops.
        /// </summary>
        public RelayCommand OnSetLogoButtonClicked => new RelayCommand(async () =>
        {
            if (await SaveCompanyDetailsAsync())
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await UserDialogs.Instance.AlertAsync("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }

                // Photos are scaled so neither side exceeds 512 pixels.
                var options = new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 512
                };

                MediaFile file = await CrossMedia.Current.PickPhotoAsync(options);

                // A null file means the user cancelled, so the logo is left unchanged.
                if (file == null)
                    return;

                Stream stream = file.GetStream();
                file.Dispose();
                
                // The picked image is copied into bytes in App.SettingsData. Raising
                // "imageLogoPng" rebuilds the shown image, and the second save persists the new
                // bytes.
                App.SettingsData.byteArrayCompanyLogoPng = StreamToByteArray(stream);

                RaisePropertyChanged("imageLogoPng");


                bool bSaved = await SaveCompanyDetailsAsync();
            }
        });





        /// <summary>
        /// Runs the same save-first pattern as setting a logo: the bytes are cleared to null, so
        /// imageLogoPng returns null, and the change is saved.
        /// </summary>
        public RelayCommand OnClearLogoButtonClicked => new RelayCommand(async () =>
        {
            if (await SaveCompanyDetailsAsync())
            {                   
                App.SettingsData.byteArrayCompanyLogoPng = null;
                RaisePropertyChanged("imageLogoPng");

                
                bool bSaved = await SaveCompanyDetailsAsync();
            }
        });


        /// <summary>
        /// Copies from the stream's current position to its end into a new array. The input stream
        /// is neither closed nor rewound.
        /// </summary>
        public static byte[] StreamToByteArray(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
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
