/*
 * Code-behind for a XAML page that builds its layout from compiled XAML and binds it to the
 * multi-room view model from the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading;
using Xamarin.Essentials;
using System.Net.Http;
using Xamarin.Forms.PancakeView;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using GalaSoft.MvvmLight.Messaging;
using ImageFromXamarinUI;
using DorviRen.ViewModels;
using DorviRen.Models;
namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiRoomContentPage : BaseContentPage
    {
        public MultiRoomContentPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML-created controls already exist and
            // inherit this binding context.
            BindingContext = App.VMLocator.MultiRoomPageVM;
        }
    }
}
