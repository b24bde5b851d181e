using DorviRen.Models;
using DorviRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323LoggerContentPage : BaseContentPage
    {
    }
}
