/*
 * Builds the multi-room content page from its compiled XAML layout and adds no other behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiRoomContentPage : BaseContentPage
    {
        public MultiRoomContentPage()
        {
            InitializeComponent();
        }
    }
}
