/*
 * Builds the cool-and-heat enthalpy page from its compiled XAML; the constructor sets no binding
 * context of its own.
 */
using DorviRen.ViewModels;
using DorviRen.Services;
using Xamarin.Forms;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CoolAndHeatEnthalpyContentPage : BaseContentPage
	{
		public CoolAndHeatEnthalpyContentPage ()
		{
            InitializeComponent();
        }
	}
}
