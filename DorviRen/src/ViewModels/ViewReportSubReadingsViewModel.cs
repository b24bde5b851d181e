/*
 * Shows the sub readings of one ReadingModel and lets the user delete them one at a time or all
 * together. The reading arrives through a Messenger notification tagged for this page.
 * RefreshScreenData binds the reading's own subReadings collection, so deletions change that
 * reading directly, and it leaves the page as soon as the list is empty. Leaving sends the edited
 * reading back under a tag chosen by its device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Utilities;
using DorviRen.Utilities.Helpers;
using DorviRen.Navigation;

using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight;
using Acr.UserDialogs;
using Device = Xamarin.Forms.Device;

using GalaSoft.MvvmLight.Messaging;

namespace DorviRen.ViewModels
{
    public class ViewReportSubReadingsViewModel : BaseViewModel
    {
        #region Properties

        private readonly INavigationServiceOBDELIA _navigationService;
        private IUserDialogs _userDialogs;


        public string sPageTitle => "Sub Readings";
        /// <summary>
        /// Recomputed only when RefreshScreenData raises it; e.g. removing the last of two items
        /// makes Count 0 and switches the text before the page navigates back.
        /// </summary>
        public string sInfoTitle
        {
            get
            {
                if (listSubReadings.Count > 0)
                {
                    return "Tap item to Delete Reading";
                }
                else
                {
                    return "No Readings Found";
                }
            }
        }
        public string sDeleteAllText => "Delete All";

        /// <summary>
        /// An empty placeholder until the "ViewReportSubReadingsPage-View" message supplies the
        /// real reading.
        /// </summary>
        private ReadingModel currentReading = new ReadingModel();

        private bool _bIsDeleteSelectedButtonVisible = true;
        public bool bIsDeleteSelectedButtonVisible
        {
            get { return _bIsDeleteSelectedButtonVisible; }
            set { Set(ref _bIsDeleteSelectedButtonVisible, value); }
        }


        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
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
        /// iOS gets no gap below the buttons; other platforms get ScaleSize(10).
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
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

        public int iInfoTitleFontSize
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

        private ObservableCollection<SubReadingModel> _listSubReadings = new ObservableCollection<SubReadingModel>();
        public ObservableCollection<SubReadingModel> listSubReadings
        {
            get { return _listSubReadings; }
            set { Set(ref _listSubReadings, value); }
        }

        private SubReadingModel _selectedSubReading = new SubReadingModel();
        /// <summary>
        /// Set returns true only when the value differs, so selecting the already selected item
        /// again shows no prompt; the returned task of HandleSelectedSubReading is not awaited.
        /// </summary>
        public SubReadingModel SelectedSubReading
        {
            get { return _selectedSubReading; }
            set
            {
                if (Set(ref _selectedSubReading, value))
                {
                    HandleSelectedSubReading(value);
                }                
            }
        }

        #endregion


        public override void OnPopAsync(Page page)
        {
            //setting up lazy singleton
            SimpleIoc.Default.Unregister<ViewReportSubReadingsViewModel>();
            SimpleIoc.Default.Register<ViewReportSubReadingsViewModel>();
            Cleanup();
        }


        public ViewReportSubReadingsViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs)
            : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            _userDialogs = userDialogs;

            // Messages with any other notification text are ignored; a matching one replaces the
            // reading and refreshes the list at once.
            Messenger.Default.Register<NotificationMessage<ReadingModel>>(this, (message) =>
            {
                if (message.Notification == "ViewReportSubReadingsPage-View")
                {
                    currentReading = message.Content;
                    RefreshScreenData();
                }
            });
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            RefreshScreenData();
        }
        
        void RefreshScreenData()
        {
            // The reading's own collection is bound, so removals on currentReading.subReadings
            // reach the list through ObservableCollection change events.
            listSubReadings = currentReading.subReadings; 

            RaisePropertyChanged("sInfoTitle");

            // An empty list sends the user straight back, including on first appearance with a
            // reading that has no sub readings.
            if(listSubReadings.Count == 0)
            {
                OnBackButtonClicked();

                return;
            }

        }

        private async Task HandleSelectedSubReading(SubReadingModel value)
        {
            if (await _userDialogs.ConfirmAsync("Are you sure?", "Delete Reading", "Yes", "No"))
            {
                // ToList takes a snapshot so items can be removed without changing the sequence
                // being enumerated; every entry sharing the selected guidItemID is removed.
                foreach (SubReadingModel subreading in currentReading.subReadings.Where(x => x.guidItemID == value.guidItemID).ToList())
                {
                    currentReading.subReadings.Remove(subreading);
                }

                RefreshScreenData();
            }
        }
        
        public RelayCommand OnDeleteAllButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (await _userDialogs.ConfirmAsync("Are you sure?", "Delete All Readings", "Yes", "No"))
                    {
                        // The reading's collection is emptied in place, then leaving the page
                        // returns the emptied reading.
                        currentReading.subReadings.Clear();

                        OnBackButtonClicked();
                    }
                });
            }
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            // The returned task is not awaited; the message below is sent right away.
            _navigationService.GoBackXPagesAsync(1);

            // Only SP555 and SP565 readings are sent back; any other device type sends no message.
            if (currentReading.deviceType == DEVICETYPE.SP555)
            {
                Messenger.Default.Send(
                    new NotificationMessage<ReadingModel>(currentReading, "SP555ReadingViewModel-currentReading"));
            }
            else if (currentReading.deviceType == DEVICETYPE.SP565)
            {
                Messenger.Default.Send(
                    new NotificationMessage<ReadingModel>(currentReading, "SP565ReadingViewModel-currentReading"));
            }
        }
    }
}
