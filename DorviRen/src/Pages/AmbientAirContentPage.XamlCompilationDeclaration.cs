using Xamarin.Forms.Xaml;

using Plugin.Media.Abstractions;

using DorviRen.ViewModel;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmbientAirContentPage : BaseContentPage
	{
	}
}
