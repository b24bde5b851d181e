using System.Dynamic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP700LoggerContentPage : BaseContentPage
    {
    }
}
