/*
 * Hosts an engineer signature pad bound to a view model taken from the shared locator, and
 * registers itself with that view model so the view model can read, restore and measure the pad's
 * strokes through these methods.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Resources.CustomRenderers;
using SignaturePad.Forms;
using DorviRen.Interfaces;
using PdfSharp.Pdf.Content;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignOffJobSignaturePage : BaseContentPage, IViewModelPage
    {
        public SignOffJobSignaturePage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SignOffJobSignatureVM;
            // Each new page overwrites this reference, so the view model talks to the most
            // recently constructed page.
            App.VMLocator.SignOffJobSignatureVM.viewModelPage = this;
        }

        public IEnumerable<Point> GetSignaturePoints()
        {
            return engineerSignature.Points;
        }

        public void SetSignaturePoints(IEnumerable<Point> dpSignature)
        {
            engineerSignature.Points = dpSignature;
        }
        public Rectangle GetSignatureBoxRect()
        {
            // Bounds is the pad's layout rectangle, so it only holds real values once the page has
            // been laid out.
            return engineerSignature.Bounds;
        }
        public void SetReceivedBySignaturePoints(IEnumerable<Point> dpSignature)
        {

        }

        public void SetIssuedBySignaturePoints(IEnumerable<Point> dpSignature)
        {

        }

        
    }
}
