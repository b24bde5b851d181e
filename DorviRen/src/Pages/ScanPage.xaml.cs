/*
 * Builds the scan page from its compiled XAML and binds it to the scan view model that the app's
 * locator holds.
 */
using DorviRen.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
namespace DorviRen.Pages {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class ScanPage : BaseContentPage {
    public ScanPage () {
      InitializeComponent ();
      BindingContext = App.VMLocator.ScanPageVM;
    }
  }
}
