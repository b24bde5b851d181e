using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.ViewModels;
using DorviRen.Services;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP597LoggerContentPage : BaseContentPage
    {
    }
}
