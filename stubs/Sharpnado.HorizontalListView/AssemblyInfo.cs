// Stand-in for the Sharpnado HorizontalListView package (not served here): only the members DorviRen calls and its XAML sets.
using Xamarin.Forms;

// DorviRen's XAML reaches the list through xmlns:sho="http://sharpnado.com".
[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.HorizontalListView.RenderedViews")]
