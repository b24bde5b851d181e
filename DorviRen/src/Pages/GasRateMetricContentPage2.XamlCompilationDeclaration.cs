using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

using DorviRen;
using DorviRen.Pages;
using DorviRen.Controls;
using DorviRen.Repo;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GasRateMetricContentPage2 : BaseContentPage
	{
	}
}
