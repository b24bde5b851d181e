/*
 * Content view with an overridable appearing hook that does nothing by default.
 */
using Xamarin.Forms;

namespace DorviRen.Pages
{
    public class BaseContentView : ContentView
    {
        public virtual void OnAppearing()
        { 
        }
    }
}
