/*
 * Drives the backup and restore screen for three cloud stores: Dropbox, Google Drive and OneDrive,
 * each reached through its own service object held here. On appearing it asks each service whether
 * a stored access token still works and shows the answers as bound sign-in flags. Backup commands
 * sign in, upload the current database and show timed progress dialogs. Restore commands sign in,
 * load the list of backups into the shared popup list view model and push the popup. The user's
 * pick comes back as a messenger notification, which the handler set up in the constructor turns
 * into a download through the matching service.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Dropbox;
using DorviRen.Google;
using DorviRen.Microsoft;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class BackupRestoreViewModel : BaseViewModel
    {
        #region 멤버 변수
        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Each store has one service object for the life of this view model, and every command and
        /// the restore handler for that store go through the same instance.
        /// </summary>
        readonly DropBoxService dropBoxService = new DropBoxService();
        readonly GoogleService googleService = new GoogleService();
        readonly MicrosoftService microsoftService = new MicrosoftService();

        // completed dialog show time (2 seconds)
        public int iCompletedShowTime = 2000;
        #endregion

        #region 속성
        #region 화면 버튼 텍스트
        /// <summary>
        /// Fixed English labels bound by the page; the strings from sSavingDatabase to
        /// sSelectBackuptoRestore also feed the loading dialogs and the popup title.
        /// </summary>
        public string sPageTitle => "Backup & Restore";
        public string sDropbox => "Dropbox";
        public string sSignInToDropbox => "Sign in to Dropbox";
        public string sSignOutFromDropbox => "Sign out from Dropbox";
		public string sBackuptoDropbox => "Backup to Dropbox";
		public string sRestorefromDropbox => "Restore from Dropbox";
        public string sGoogleDrive => "Google Drive";
        public string sSignInToGoogle => "Sign in to Google";
        public string sSignOutFromGoogle => "Sign out from Google";
        public string sBackuptoGoogleDrive => "Backup to Google Drive";
        public string sRestorefromGoogleDrive => "Restore from Google Drive";
        public string sOneDrive => "OneDrive";
        public string sSignInToMicrosoft => "Sign in to Microsoft";
        public string sSignOutFromMicrosoft => "Sign out from Microsoft";
        public string sBackuptoOneDrive => "Backup to OneDrive";
        public string sRestorefromOneDrive => "Restore from OneDrive";

        public string sSavingDatabase => "Saving Database....";
		public string sBackupCompleted => "Backup Completed Successfully";
		public string sLoadingDatabase => "Loading Database....";
		public string sRestoreCompleted => "Restore Completed Successfully";
		public string sSelectBackuptoRestore => "Select backup to restore";
		#endregion
		#region Sign in check bool

		private bool _bDropboxSignedIn;
		/// <summary>
		/// Set raises PropertyChanged only when the value differs, so rechecking a store that is
		/// still signed in does not refresh the bindings.
		/// </summary>
		public bool bDropboxSignedIn
		{
			get => _bDropboxSignedIn;
			set => Set(ref _bDropboxSignedIn, value);
		}

		private bool _bGoogleSignedIn;
		public bool bGoogleSignedIn
		{
			get => _bGoogleSignedIn;
			set => Set(ref _bGoogleSignedIn, value);
		}

		private bool _bMicrosoftSignedIn;
		public bool bMicrosoftSignedIn
		{
			get => _bMicrosoftSignedIn;
			set => Set(ref _bMicrosoftSignedIn, value);
		}

		#endregion
		#region Font Size
        /// <summary>
        /// Both platform branches give the same scaled value, so the result depends only on
        /// App.ScaleSize.
        /// </summary>
        public int iLabelFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(12) : App.ScaleSize(12);
        public int iButtonFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(10) : App.ScaleSize(10);
		#endregion
		#region Padding, margin, cornerradius
		/// <summary>
		/// The main grid padding is the one layout value here that differs by platform; it comes
		/// from separate AppResources helpers.
		/// </summary>
		public Thickness paddingMainGrid => Device.RuntimePlatform == Device.iOS ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding();
        public int iMargin => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(4) : App.ScaleSize(4);
        public int iPadding => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(15) : App.ScaleSize(15);
        public int iCornerRadius => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(15) : App.ScaleSize(15);
		public int iBorderWidth => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(1) : App.ScaleSize(1);
        #endregion
        #endregion

        #region 생성자
        /// <summary>
        /// A null navigation service fails at once, because the page-opening commands and the back
        /// button depend on it.
        /// </summary>
        public BackupRestoreViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
	        _userDialogs = userDialogs;
	        // The popup list view model sends this notification with the chosen ListDataModel when
	        // the user picks a backup. Because the handler shows the loading dialog before its
	        // first await, the dialog is up before the sender goes on to pop the popup, and the
	        // download continues afterwards.
	        Messenger.Default.Register<NotificationMessage<ListDataModel>>( this, async (message) =>
	        {
		        if (message.Notification == "BackupRestorePage-selectedItem")
		        {
			        // Dropbox restores by file name, while Google Drive and OneDrive restore by
			        // file id, so each branch checks only the field its service takes. If that
			        // field is empty, the loading dialog is hidden and the handler ends without
			        // any message.
			        var type = message.Content.enumBackupServiceType;
			        var FileName = message.Content.sFileName;
			        var FileId = message.Content.sFileID;
			        _userDialogs.ShowLoading(sLoadingDatabase);	
			        try
			        {
				        //1.0.66 file download 실패 처리
				        if (type == Resources.Enums.BACKUPSERVICETYPE.Dropbox)
				        {
					        // DropBox file restore
					        if (string.IsNullOrEmpty(FileName)) { _userDialogs.HideLoading(); return; }
					        await dropBoxService.RestoreSelectedDorviRenDB(FileName);
				        }
				        else if (type == Resources.Enums.BACKUPSERVICETYPE.GoogleDrive)
				        {
					        // Google drive file restore
					        if (string.IsNullOrEmpty(FileId)) { _userDialogs.HideLoading(); return; }
					        await googleService.RestoreSelectedDorviRenDB(FileId);
				        }
				        else if (type == Resources.Enums.BACKUPSERVICETYPE.OneDrive)
				        {
					        // Microsoft file restore
					        if (string.IsNullOrEmpty(FileId)) { _userDialogs.HideLoading(); return; }
					        await microsoftService.RestoreSelectedDorviRenDB(FileId);
				        }

				        // After the download, the loading text switches to the completion message
				        // and stays for iCompletedShowTime, 2000 ms by default. A type matching
				        // none of the three branches also reaches this step.
				        _userDialogs.Loading(sRestoreCompleted);
				        await System.Threading.Tasks.Task.Delay(iCompletedShowTime);
			        }   
			        catch (Exception)
			        {
				        // The loading dialog is hidden before the alert so it does not cover it. A
				        // failure from any of the three services shows the same message.
				        _userDialogs.HideLoading();	
				        await _userDialogs.AlertAsync("Error restoring Database", "Error");
			        }
			        _userDialogs.HideLoading();	
		        }
	        });
        }
        #endregion

        #region PAGE 공통 override 함수
        /// <summary>
        /// Swapping the SimpleIoc registration means the next request for this view model builds a
        /// fresh instance, with its sign-in flags and messenger registration set up anew, instead
        /// of reusing this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
	        SimpleIoc.Default.Unregister<BackupRestoreViewModel>();
            SimpleIoc.Default.Register<BackupRestoreViewModel>();
	        base.Cleanup();
        }

        /// <summary>
        /// Callers cannot wait on this async void method. The three checks run one after another,
        /// and each flag updates its binding as soon as its own check finishes.
        /// </summary>
        public override async void OnAppearing()
        {
	        base.OnAppearing();
	        bDropboxSignedIn = await dropBoxService.GetAndCheckAccessToken();
	        bGoogleSignedIn = await googleService.GetAndCheckAccessToken();
	        // Unlike the other two, the OneDrive check lets a non-UI error such as no network
	        // through; it then counts as signed out.
	        try
	        {
		        bMicrosoftSignedIn = await microsoftService.GetAndCheckAccessToken();
	        }
	        catch (Exception)
	        {
		        bMicrosoftSignedIn = false;
	        }
        }
	    #endregion

	    #region  COMMAND
	    /// <summary>
	    /// Each getter builds a new Command, so a binding that reads the property again gets a
	    /// different object. This one only opens the Dropbox page; the Google Drive and OneDrive
	    /// versions open their own pages.
	    /// </summary>
	    public ICommand OnDropboxButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    await _navigationService.NavigateToAsync("BackupRestoreDropboxPage");
			    });
		    }
	    }
		/// <summary>
		/// The flag takes SignIn's result directly, so a false result shows the store as signed
		/// out.
		/// </summary>
		public ICommand OnSignInToDropboxButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    bDropboxSignedIn = await dropBoxService.SignIn();
			    });
		    }
	    }

	    /// <summary>
	    /// The flag is cleared right after the service call, without checking any result from it.
	    /// </summary>
	    public ICommand OnSignOutFromDropboxClicked =>
		    new Command(() =>
		    {
			    dropBoxService.SignOut();
			    bDropboxSignedIn = false;
		    });


	    // 1.0.74
	    public ICommand OnBackuptoDropboxButtonClicked
	    {
		    get
		    {
			    // Every press signs in first. A blank loading dialog then shows for one second
			    // before the saving text appears. A false result from the upload skips the
			    // completion message and goes straight to hiding the dialog.
			    return new Command(async () =>
			    {
				    bDropboxSignedIn = await dropBoxService.SignIn();
					if (bDropboxSignedIn)
						{
							_userDialogs.ShowLoading(null);
							await System.Threading.Tasks.Task.Delay(1000);
							_userDialogs.ShowLoading(sSavingDatabase);
							try
							{
								if (await dropBoxService.BackupCurrentDorviRenDB())
								{
									_userDialogs.ShowLoading(sBackupCompleted);
									await System.Threading.Tasks.Task.Delay(iCompletedShowTime);
								}
							}
							catch (Exception e)
							{
								await _userDialogs.AlertAsync("Error saving Database", "Error");
							}
							// Hiding after the try block covers the success, false-result and
							// exception paths alike.
							_userDialogs.HideLoading();
						}
					else
						{
							await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
						}
				});
		    }
	    }

	    // 1.0.74
	    public ICommand OnRestoreFromDropboxButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    bDropboxSignedIn = await dropBoxService.SignIn();
					if (bDropboxSignedIn)
					{
						// bVisible on the shared popup view model works as a guard. It is set
						// before the list loads, so a second press while the popup is loading or
						// open does nothing. It turns false again when the popup's disappearing
						// animation begins.
						if (!App.VMLocator.PopupListPageVM.bVisible)
						{
							App.VMLocator.PopupListPageVM.bVisible = true;
							var alertPage = new PopupListPage();
							App.VMLocator.PopupListPageVM.SetTitleText(sSelectBackuptoRestore);
							App.VMLocator.PopupListPageVM.SetMessageText("");
							// A duration of 0 keeps the popup open until the user picks or
							// cancels, because the auto-close timer starts only for a non-zero
							// duration.
							App.VMLocator.PopupListPageVM.SetDuration(0);

							_userDialogs.ShowLoading(null);
							// A listing that fails gives an empty list rather than throwing.
							App.VMLocator.PopupListPageVM.listItems = await dropBoxService.GetBackupDorviRenDBFiles();
							_userDialogs.HideLoading();
							// The popup is pushed on the main thread, and this command returns
							// without waiting for the push. The restore itself starts only when
							// the selection message arrives.
							Device.BeginInvokeOnMainThread(async () =>
							{
								await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage, true);
							});
						}
					}
				    else
				    {
					    await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
				    }
				});
		    }
	    }

		public ICommand OnGoogleDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    await _navigationService.NavigateToAsync("BackupRestoreGoogleDrivePage");
			    });
		    }
	    }
		public ICommand OnSignInToGoogleButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    bGoogleSignedIn = await googleService.SignIn();
			    });
		    }
	    }

	    public ICommand OnSignOutFromGoogleClicked =>
		    new Command(() =>
		    {
			    googleService.SignOut();
			    bGoogleSignedIn = false;
		    });

	    // 1.0.74
	    public ICommand OnBackuptoGoogleDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    // Follows the same steps as the Dropbox backup: sign in, a one-second blank
				    // dialog, the saving text, then completion or an alert.
				    bGoogleSignedIn = await googleService.SignIn();
					if (bGoogleSignedIn)
					{
						_userDialogs.ShowLoading(null);
						await System.Threading.Tasks.Task.Delay(1000);
						_userDialogs.ShowLoading(sSavingDatabase);
						try
						{
							if (await googleService.BackupCurrentDorviRenDB())
							{
								_userDialogs.ShowLoading(sBackupCompleted);
								await System.Threading.Tasks.Task.Delay(iCompletedShowTime);
							}
						}
						catch (Exception e)
						{
							await _userDialogs.AlertAsync("Error saving Database", "Error");
						}
						_userDialogs.HideLoading();
					}
					else
					{
						await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
					}
				});
		    }
	    }

		// 1.0.74
		public ICommand OnRestoreFromGoogleDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    // Follows the same steps as the Dropbox restore. The listed items carry the
				    // file ids that the selection handler needs for Google Drive.
				    bGoogleSignedIn = await googleService.SignIn();
					if (bGoogleSignedIn)
					{
						if (!App.VMLocator.PopupListPageVM.bVisible)
						{
							App.VMLocator.PopupListPageVM.bVisible = true;
							var alertPage = new PopupListPage();
							App.VMLocator.PopupListPageVM.SetTitleText(sSelectBackuptoRestore);
							App.VMLocator.PopupListPageVM.SetMessageText("");
							App.VMLocator.PopupListPageVM.SetDuration(0);

							_userDialogs.ShowLoading(null);
							App.VMLocator.PopupListPageVM.listItems = await googleService.GetBackupDorviRenDBFiles();
							_userDialogs.HideLoading();
							Device.BeginInvokeOnMainThread(async () =>
							{
							    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage, true);
							});
						}
					}
					else
				    {
					    await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
				    }
				});
		    }
	    }
		public ICommand OnOneDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    await _navigationService.NavigateToAsync("BackupRestoreOneDrivePage");
			    });
		    }
	    }
		public ICommand OnSignInToMicrosoftButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    bMicrosoftSignedIn = await microsoftService.SignIn();
			    });
		    }
	    }

	    public ICommand OnSignOutFromMicrosoftClicked =>
		    new Command(async () =>
		    {
			    // Unlike the other two sign-outs, this one is awaited. The flag clears only after
			    // the service finishes, and stays unchanged if the call throws.
			    await microsoftService.SignOut();
			    bMicrosoftSignedIn = false;
		    });

	    // 1.0.74
	    public ICommand OnBackuptoOneDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    bMicrosoftSignedIn = await microsoftService.SignIn();
					if (bMicrosoftSignedIn)
					{
						_userDialogs.ShowLoading(null);
						await System.Threading.Tasks.Task.Delay(1000);
						_userDialogs.ShowLoading(sSavingDatabase);
						try
						{
							if (await microsoftService.BackupCurrentDorviRenDB())
							{
								_userDialogs.ShowLoading(sBackupCompleted);
								await System.Threading.Tasks.Task.Delay(iCompletedShowTime);
							}
						}
						catch (Exception e)
						{
							await _userDialogs.AlertAsync("Error saving Database", "Error");
						}
						_userDialogs.HideLoading();
					}
					else
				    {
					    await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
				    }
				});
		    }
	    }

		// 1.0.74
		public ICommand OnRestoreFromOneDriveButtonClicked
	    {
		    get
		    {
			    return new Command(async () =>
			    {
				    // Follows the same steps as the Dropbox restore. The listed items carry the
				    // file ids that the selection handler needs for OneDrive.
				    bMicrosoftSignedIn = await microsoftService.SignIn();
					if (bMicrosoftSignedIn)
					{
						if (!App.VMLocator.PopupListPageVM.bVisible)
						{
							App.VMLocator.PopupListPageVM.bVisible = true;
							var alertPage = new PopupListPage();
							App.VMLocator.PopupListPageVM.SetTitleText(sSelectBackuptoRestore);
							App.VMLocator.PopupListPageVM.SetMessageText("");
							App.VMLocator.PopupListPageVM.SetDuration(0);

							_userDialogs.ShowLoading(null);
							App.VMLocator.PopupListPageVM.listItems = await microsoftService.GetBackupDorviRenDBFiles();
							_userDialogs.HideLoading();
							Device.BeginInvokeOnMainThread(async () =>
							{
								await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage, true);
							});
						}
					}
				    else
				    {
					    await _userDialogs.AlertAsync("Authentication failed or cancelled", "Info");
				    }
				});
		    }
	    }
	    #endregion


		#region 뒤로가기
		public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // Goes back exactly one page through the navigation service; the returned task is not
            // awaited.
            _navigationService.GoBackXPagesAsync(1);
        }
        #endregion
        
}
}
