/*
 * Page whose "record" view starts hidden and offset downward, then is shown or hidden by awaiting
 * shared animations that receive both the view and this page.
 */
using System;
using System.Threading.Tasks;
using DorviRen.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeLiveVacuumgaugePage : BaseContentPage
    {
        public VacuumgaugeLiveVacuumgaugePage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the XAML-named "record" field is only set
            // once the markup loads.
            RecordFadeOff();
        }
        public void RecordFadeOff()
        {
            record.Opacity = 0;
            // Pushes the view down by its requested height, so the show animation can slide it up
            // into place.
            record.TranslationY = record.HeightRequest;
        }
        public async Task ViewOn()
        {
            await ViewCustomAnimations.RecordViewOn(record, this);
        }
        public async Task ViewOff()
        {
            await ViewCustomAnimations.RecordViewOff(record, this);
        }
    }
}
