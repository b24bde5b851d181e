/*
 * Base view model on MvvmLight's ViewModelBase that stores an optional Bluetooth LE adapter and
 * offers empty virtual lifecycle and navigation hooks for subclasses to override.
 */
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.ViewModels;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
namespace DorviRen.ViewModels
{
    public class BaseViewModel : ViewModelBase
    {
        protected readonly IAdapter Adapter;
        

        /// <summary>
        /// The adapter defaults to null, so subclasses must check Adapter before use.
        /// </summary>
        public BaseViewModel(IAdapter adapter = null)
        {
            Adapter = adapter;
        }

        /// <summary>
        /// Every hook is empty, so overrides need not call base.
        /// </summary>
        public virtual void OnAppearing()
        {
        }

        public virtual void OnCurrentTabbedPageChanged(Page currentPage)
        {
        }

        public virtual void OnDisappearing()
        { }

        public virtual void OnResume()
        { }

        public virtual void OnBackButtonClicked() {

        }

        public virtual void OnPopAsync(Page page) {

        }

       
    }
}
