using Xamarin.Forms;
using Xamarin.Forms.Xaml;
//------------------------------------------------------------------------------
namespace DorviRen.Pages {
  [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP1000LoggerContentPage : BaseContentPage {
    }
}
