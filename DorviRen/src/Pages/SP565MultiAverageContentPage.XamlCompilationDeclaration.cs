using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.SP565;
using DorviRen.Models;
using Acr.UserDialogs;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP565MultiAverageContentPage : BaseContentPage
	{
	}
}
