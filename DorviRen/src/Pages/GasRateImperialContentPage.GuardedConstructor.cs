/*
 * Sets up the imperial gas-rate page: loads the compiled XAML, fills label text, then loads user
 * entry data, showing any failure through DisplayError.
 */
using System;
using DorviRen.Resources.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasRateImperialContentPage : BaseContentPage
    {
        public GasRateImperialContentPage ()
        {
            try
            {
                InitializeComponent();

                SetAllLabelsText();

                SetUserEntryData();
            }
            catch (Exception ex)
            {
                // If one step throws, the later steps are skipped and the page is still created.
                DisplayError(ex.GetFullMessage());
            }
        }
    }
}
