using SignaturePad.Forms;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordSignOffContentPage : BaseContentPage, IViewModelPage
    {
        /// <summary>
        /// Shares the view model held by App.VMLocator, so state entered here outlives the page and
        /// is seen by every other page bound to that same instance.
        /// </summary>
        public GasSafetyRecordSignOffContentPage()
        {
            InitializeComponent();
            //set the current binding context to the singleton created
            BindingContext = App.VMLocator.GasSafetyRecordVM;
            // Registers this page with the view model so it can read and write the pad; the last
            // page constructed replaces any earlier one.
            App.VMLocator.GasSafetyRecordVM.viewModelPage = this;
        }

        /// <summary>
        /// Gets the signature points associated with this <see cref="receivedBySignature"/>.
        /// Helped method to call from the view model
        /// </summary>
        /// <returns>The signature points.</returns>
        public IEnumerable<Point> GetSignaturePoints()
        {
            // Points come straight from the pad, so the view model sees exactly what the user
            // drew, including the result of a clear.
            return receivedBySignature.Points;
        }

        /// <summary>
        /// Sets the signature points associated with this <see cref="receivedBySignature"/>.
        /// Helped method to call from the view model
        /// </summary>
        /// <param name="dpSignature">Dp signature.</param>
        public void SetSignaturePoints(IEnumerable<Point> dpSignature)
        {
            receivedBySignature.Points = dpSignature;
        }

        /// <summary>
        /// Gets the rect associated with the <see cref="receivedBySignature"/>.
        /// Helper method to call from the view model
        /// </summary>
        /// <returns>The signature box rect.</returns>
        public Rectangle GetSignatureBoxRect()
        {
            // Bounds are only meaningful after layout; before the page is measured they hold the
            // default rectangle.
            return receivedBySignature.Bounds;
        }

        /// <summary>
        /// Sets the received by signature points. Needed to implement the interface.
        /// </summary>
        /// <param name="dpSignature">Dp signature.</param>
        public void SetReceivedBySignaturePoints(IEnumerable<Point> dpSignature)
        {
        }

        /// <summary>
        /// Sets the issued by signature points.  Needed to implement the interface.
        /// </summary>
        /// <param name="dpSignature">Dp signature.</param>
        public void SetIssuedBySignaturePoints(IEnumerable<Point> dpSignature)
        {
        }
    }
}
