using DorviRen.Controls;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    public partial class ClampmeterDevicePage : BaseContentPage
    {
        
    }
}
