/*
 * Holds the state of a pop-up list used to pick a backup to restore; other view models reach it
 * through the locator. The opener sets the title, message and duration, fills listItems and pushes
 * the page, while OnAppearingAnimationBegin and OnDisappearingAnimationBegin toggle bVisible,
 * which openers read as an open guard. Picking an item with a non-empty file name closes the popup
 * and sends that item as a messenger notification, unless bSendMessageWithSelectedItem is false.
 * Closing can also come from the Cancel command, a timer after iDurationMs, or a CloseAlertPage
 * string message.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Rg.Plugins.Popup.Services;
using DorviRen.Models;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class PopupListPageViewModel : BaseViewModel
    {
        #region 멤버 변수
        private bool _bVisible;

	    /// <summary>
	    /// When false, closing never sends the selection notification, whatever item was picked.
	    /// </summary>
	    public bool bSendMessageWithSelectedItem = true;

		#endregion
		#region 속성
		public int iTitleTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(16) : App.ScaleSize(16);
        public int iMessageTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(12) : App.ScaleSize(12);
        public int iBackButtonTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(12) : App.ScaleSize(12);
        
        public int iMargin => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(4) : App.ScaleSize(4);
        public int iPadding => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(15) : App.ScaleSize(15);
        public int iCornerRadius => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(15) : App.ScaleSize(15);
		public int iBorderWidth => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(1) : App.ScaleSize(1);

        public Thickness paddingMainGrid => Device.RuntimePlatform == Device.iOS ? new Thickness(App.ScaleSize(0),App.ScaleSize(0),App.ScaleSize(0),App.ScaleSize(25)) : new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25));
        

        #region Close Button Visible
        public bool bCloseButtonVisible
        {
            get => _bCloseButtonVisible;
            set
            {
                if (_bCloseButtonVisible != value)
                {
                    _bCloseButtonVisible = value;
                    RaisePropertyChanged("bCloseButtonVisible");
                }
            }
        }

        private bool _bCloseButtonVisible = true;
        #endregion
        #region Title Text
        public string sTitleText
        {
            get => _sTitleText;
            set
            {
                if (_sTitleText != value)
                {
                    _sTitleText = value;
                    RaisePropertyChanged("sTitleText");
                }
            }
        }
        private string _sTitleText = "";
        #endregion
        #region Message Text
        public string sMessageText
        {
            get => _sMessageText;
            set
            {
                if (_sMessageText != value)
                {
                    _sMessageText = value;
                    RaisePropertyChanged("sMessageText");
                }
            }
        }
        private string _sMessageText = "";
        #endregion
        #region Back Button Text
        public string sBackButtonText
        {
            get => _sBackButtonText;
            set
            {
                if (_sBackButtonText != value)
                {
                    _sBackButtonText = value;
                    RaisePropertyChanged("sBackButtonText");
                }
            }
        }
        private string _sBackButtonText = "Cancel";
        #endregion
        #region Duration
        /// <summary>
        /// Auto-close delay in milliseconds, 2500 by default, where 0 turns the timer off. It is
        /// read only when the appearing animation begins, so changing it afterwards does not affect
        /// the open popup.
        /// </summary>
        public int iDurationMs
        {
            get => _iDurationMs;
            set
            {
                if (_iDurationMs != value)
                {
                    _iDurationMs = value;
                    RaisePropertyChanged("iDurationMs");
                }
            }
        }
        private int _iDurationMs = 2500;
        #endregion
        #region clrBkGround
        public Color clrBkGround
        {
            get => _clrBkGround;
            set
            {
                if (_clrBkGround != value)
                {
                    _clrBkGround = value;
                    RaisePropertyChanged("clrBkGround");
                }
            }
        }
        private Color _clrBkGround = Color.White;
        #endregion
        #region clrText
        public Color clrText
        {
            get => _clrText;
            set
            {
                if (_clrText != value)
                {
                    _clrText = value;
                    RaisePropertyChanged("clrText");
                }
            }
        }
        private Color _clrText = Color.Black;
        #endregion
        #region bVisible

        /// <summary>
        /// Besides driving the view, this is read by other view models so they do not push a second
        /// popup while one is open.
        /// </summary>
        public bool bVisible
        {
            get => _bVisible;
            set
            {
                if (_bVisible != value)
                {
                    _bVisible = value;
                    RaisePropertyChanged("bVisible");
                }
            }
        }

        #endregion

        #region List types, items, selected item

        /// <summary>
        /// The list is replaced as a whole rather than edited in place. Set raises the change only
        /// when a different list object is assigned.
        /// </summary>
        private List<ListDataModel> _listItems = new List<ListDataModel>();
			public List<ListDataModel> listItems
			{
				get => _listItems;
				set => Set(ref _listItems, value);
			}

			private ListDataModel _selectedItem = new ListDataModel();
			/// <summary>
			/// Assigning an item with a non-empty file name closes the popup at once, which sends
			/// the selection. The empty-name placeholder, set in the constructor and again on
			/// close, does not trigger this.
			/// </summary>
			public ListDataModel selectedItem
			{
				get => _selectedItem;
				set
				{
					Set(ref _selectedItem, value);
					if (_selectedItem.sFileName != "")
						OnBackButtonClicked();
				}
			}
			#endregion
			#endregion

			#region 생성자

			/// <summary>
			/// Passes null to the base constructor. The popup starts hidden with an empty-name
			/// placeholder selection, and any sender can close it by sending the string
			/// CloseAlertPage through the default messenger.
			/// </summary>
			public PopupListPageViewModel() : base(null)
			{
			    // 초기 팝업은 숨겨진 상태
			    bVisible = false;
			    _selectedItem.sFileName = "";

				Messenger.Default.Register<string>(this, (message) =>
				{
					if (message == "CloseAlertPage")
						OnBackButtonClicked();
				});
			}
        #endregion

        #region PAGE 공통 override 함수
        /// <summary>
        /// Clears the selected name so an earlier pick is not sent again. For a non-zero duration
        /// it then starts a one-shot timer, which stops after its first tick because the callback
        /// returns false. For example, the default 2500 ms closes the popup two and a half seconds
        /// after it appears, sending nothing unless an item was picked by then.
        /// </summary>
        public void OnAppearingAnimationBegin()
        {
	        bVisible = true;
	        _selectedItem.sFileName = "";
	        if (iDurationMs != 0)
		    {
			    Device.StartTimer(TimeSpan.FromMilliseconds(iDurationMs), () =>
			    {
				    // 해당 시간이 지나면 창이 사라짐 (닫힘)	
				    OnBackButtonClicked();
				    return false;
			    });
		    }
		}
        public void OnDisappearingAnimationBegin()
        {
	        bVisible = false;
        }

        /// <summary>
        /// Swapping the SimpleIoc registration makes the next request for this view model build a
        /// fresh instance instead of reusing this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<PopupListPageViewModel>();
            SimpleIoc.Default.Register<PopupListPageViewModel>();
            base.Cleanup();
        }
        #endregion
        #region Popup functions
        public void SetTitleText(string asTitleText)
        {
	        sTitleText = asTitleText;
        }
        public void SetMessageText(string asMessageText)
        {
	        sMessageText = asMessageText;
        }
        public void SetDuration(int aiDurationMs)
        {
	        iDurationMs = aiDurationMs;
        }
        public void SetBackgroundColor(Color aclrBkGround)
        {
	        clrBkGround = aclrBkGround;
        }
        public void SetTextColor(Color aclrText)
        {
	        clrText = aclrText;
        }

        #endregion


        #region  COMMAND
        /// <summary>
        /// Each read returns a new RelayCommand. Cancel closes the popup the same way a selection
        /// does, so it sends only if an item with a name is still selected.
        /// </summary>
        public RelayCommand OnCloseClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OnBackButtonClicked();
                });
            }
        }
        #endregion


        #region 뒤로가기
        /// <summary>
        /// The order matters. The selection is sent before the pop, so the receiver gets the chosen
        /// item. Its file name is then cleared on that same object, so a later close from the
        /// timer, Cancel or CloseAlertPage does not send it again. The pop is started but not
        /// awaited, and exceptions thrown while starting it are ignored.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
	        if (bSendMessageWithSelectedItem && selectedItem != null && selectedItem.sFileName != "")
	        {
		        Messenger.Default.Send(new NotificationMessage<ListDataModel>(selectedItem, "BackupRestorePage-selectedItem"));
	        }
	        try
	        {
		        PopupNavigation.Instance.PopAsync();
	        }
	        catch
	        {
		        // ignored
	        }

			_selectedItem.sFileName = "";
        }
        #endregion

    }
}
