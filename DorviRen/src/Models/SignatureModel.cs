/*
 * Holds a captured signature: a format version that starts at 1, an empty bounding rectangle, and
 * an empty list of drawn points.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DorviRen.Models
{
    public class SignatureModel
    {
        public SignatureModel()
        {
            iSignatureVersion = 1;
            rectSignatureBox = new Rectangle();
            pointsArray = new List<Point>();
        }

        public int iSignatureVersion { get; set; }

        public Rectangle rectSignatureBox { get; set; }

        public List<Point> pointsArray { get; set; }
    }

}
