using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.String;


namespace DorviRen.ViewModels
{
	/// <summary>
	/// Shared base for live-updating screens: holds the services passed in by the constructors and
	/// runs a one-second UI timer while IsRunningTimer stays true.
	/// </summary>
	public class AutoBaseViewModel : BaseViewModel, INotifyPropertyChanged
    {

		protected const int WaitDelay = 100;
		protected readonly bool IsIosDevice;

		protected readonly INavigationServiceOBDELIA NavigationService;
		protected readonly IBluetoothLE BluetoothLe;
		protected readonly IAdapter _adapter;
		protected readonly IUserDialogs _dialog;

		protected bool IsRunningTimer { get; set;}
		private int _timerGeneration;


		public AutoBaseViewModel(INavigationServiceOBDELIA navigationService, IAdapter adapter) : base(adapter)
        {
	        IsIosDevice = Device.RuntimePlatform == Device.iOS;
	        _adapter = adapter;
	        NavigationService = navigationService;
	        _dialog = UserDialogs.Instance;
        }

		public AutoBaseViewModel( IAdapter adapter) : base(adapter)
		{
			IsIosDevice = Device.RuntimePlatform == Device.iOS;
			_adapter = adapter;
			_dialog = UserDialogs.Instance;
		}

		//1.0.65
		public AutoBaseViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter,IUserDialogs userDialogs) : base(adapter)
		{
			NavigationService = navigationService;
			BluetoothLe = bluetoothLe;
			_adapter = adapter;
			_dialog = userDialogs;
			IsIosDevice = Device.RuntimePlatform == Device.iOS;
		}


	

		/// <summary>
		/// Maximum line value
		/// </summary>
		/// <param name="y"></param>
		/// <returns></returns>
		protected double MaximumLineValue(double y)
		{
			// Pads the top of a chart range by a tenth of the value, e.g. 50 gives 55. Zero gives
			// 1 so the axis never collapses to an empty span; a negative input moves toward zero,
			// e.g. -50 gives -45.
			return y == 0? 1 : y < 0 ? y - y / 10 : y + y / 10;
		}

		/// <summary>
		/// Minimun line value
		/// </summary>
		/// <param name="y"></param>
		/// <returns></returns>
		protected double MinimunLineValue(double y)
		{
			// Pads the bottom by a tenth away from zero on either side: 50 gives 45, -50 gives
			// -55. Zero gives -1, so 0 maps to the span -1..1 together with MaximumLineValue.
			return y == 0 ? -1 : y < 0? y + y / 10 : y - y / 10;
		}

		/// <summary>
		/// Platform efficiency (ios, Android)
		/// </summary>
		/// <param name="I_left"></param>
		/// <param name="I_top"></param>
		/// <param name="I_right"></param>
		/// <param name="I_low"></param>
		/// <param name="check">(ios, Android) all false use Platform efficiency (true: iOS Platform efficiency)</param>
		/// <param name="A_left"></param>
		/// <param name="A_top"></param>
		/// <param name="A_right"></param>
		/// <param name="A_low"></param>
		/// <returns></returns>
		protected Thickness ThicknessValue(int I_left, int I_top, int I_right, int I_low, bool check = false, int A_left = 0,
			int A_top = 0, int A_right = 0, int A_low = 0)
		{
			// With check false the I_ values apply on every platform; only with check true does
			// Android switch to the A_ values.
			if (!check) return new Thickness(App.ScaleSize(I_left), App.ScaleSize(I_top), App.ScaleSize(I_right), App.ScaleSize(I_low));
			if (!IsIosDevice) return new Thickness(App.ScaleSize(A_left), App.ScaleSize(A_top), App.ScaleSize(A_right), App.ScaleSize(A_low)); 
			return new Thickness(App.ScaleSize(I_left), App.ScaleSize(I_top), App.ScaleSize(I_right), App.ScaleSize(I_low));
		}


		/// <summary>
		/// Property Change
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="backingStore"></param>
		/// <param name="value"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		protected bool AutoSetProperty<T>(ref T backingStore, T value,[CallerMemberName]string propertyName = "")
		{
			// Returns false and raises no event when the value is unchanged, so callers can use
			// the result to skip dependent work.
			if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
			backingStore = value;
			RaisePropertyChanged(propertyName);
			return true;
		}



		/// <summary>
		/// Property Change
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler AutoPropertyChanged;

		/// <summary>
		/// Property Change
		/// </summary>
		/// <param name="propertyName"></param>
		protected void AutoOnPropertyChanged([CallerMemberName]string propertyName = "")
		{

			// This raises AutoPropertyChanged, a separate event from the base class notification,
			// so only handlers subscribed here receive it.
			AutoPropertyChanged?.Invoke(
				this,
				new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}


		/// <summary>
		/// Property Change
		/// </summary>
		/// <param name="propertyNames"></param>
		protected void OnPropertyChangeds(string[] propertyNames)
		{
			PropertyChangedEventHandler handler = AutoPropertyChanged;
			// Copying the delegate first keeps one consistent handler list for the whole loop even
			// if subscribers change meanwhile.
			if (handler == null) return;
			foreach (var t in propertyNames)
			{
				handler.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(t));
			}
		}

		public virtual void Mode(bool isRunningTimer = false)
		{
			// The Device timer keeps running while TimerOneTick returns true, so setting
			// IsRunningTimer to false stops it at the next tick. Calling this again replaces any
			// earlier timer, which stops at its next tick.
			IsRunningTimer = isRunningTimer;
			var generation = ++_timerGeneration;
			if (isRunningTimer)
				Device.StartTimer(TimeSpan.FromSeconds(1), () => generation == _timerGeneration && TimerOneTick());
		}
		public virtual void DataClear()
		{
		}

		public virtual void EventCreate()
		{
			Mode(true);
		}
		public virtual void EventClose()
		{
			// Does not stop the timer at once; the pending tick still runs once, then returns
			// false.
			IsRunningTimer = false;
		}
		/// <summary>
		/// Overrides should do their per-second work and return base.TimerOneTick() so the timer
		/// still stops once closed.
		/// </summary>
		public virtual bool TimerOneTick()
		{
			return IsRunningTimer;
		}
	}
}
