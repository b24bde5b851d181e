using System.Collections.Generic;
using Xamarin.Forms;

namespace DorviRen.Interfaces
{
    /// <summary>
    /// What a view model asks of the page that shows its signature box: the points drawn in it and
    /// where the box is. The page assigns itself to the view model's viewModelPage.
    /// </summary>
    public interface IViewModelPage
    {
        #region Signature

        /// <summary>
        /// The points of the signature drawn so far, in the box's coordinates.
        /// </summary>
        IEnumerable<Point> GetSignaturePoints();

        /// <summary>
        /// Draws the given points into the signature box, replacing what it held.
        /// </summary>
        void SetSignaturePoints(IEnumerable<Point> dpSignature);

        void SetReceivedBySignaturePoints(IEnumerable<Point> dpSignature);

        void SetIssuedBySignaturePoints(IEnumerable<Point> dpSignature);

        /// <summary>
        /// The bounds of the signature box on the page.
        /// </summary>
        Rectangle GetSignatureBoxRect();

        #endregion
    }
}
