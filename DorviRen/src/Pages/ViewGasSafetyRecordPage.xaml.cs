using System;
using Xamarin.Forms;
using DorviRen.ViewModels;
using DorviRen.Models;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Linq;
using DorviRen.Helpers;

namespace DorviRen.Pages
{
    public partial class ViewGasSafetyRecordPage : BaseContentPage
    {
        public ViewGasSafetyRecordPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.ViewGasSafetyRecordVM;
        }

        private void OnPaintReceivedBySignature(object sender, SKPaintSurfaceEventArgs args)
        {
            // The record is read from the view model each time the surface paints, so a redraw
            // shows whichever record is current then.
            PaintSignature(sender, args, App.VMLocator.ViewGasSafetyRecordVM.currentGasSafetyRecord.sReceivedBySignatureData);
        }

        private void OnPaintIssuedBySignature(object sender, SKPaintSurfaceEventArgs args)
        {
            // The engineer's signature stored with the record when it was signed off.
            PaintSignature(sender, args, App.VMLocator.ViewGasSafetyRecordVM.currentGasSafetyRecord.sEngineerSignatureData);
        }

        public void PaintSignature(object sender, SKPaintSurfaceEventArgs args, string asSignatureData)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            // Clearing happens before the empty-data check, so a missing signature leaves a blank
            // canvas rather than the previous frame.
            canvas.Clear();

            SignatureModel signature;

            if (!string.IsNullOrEmpty(asSignatureData))
            {
                signature = Newtonsoft.Json.JsonConvert.DeserializeObject<SignatureModel>(asSignatureData);

                if (signature == null)
                {
                    // Deserialising can yield null, for example from the JSON literal "null". An
                    // empty model is used instead.
                    signature = new SignatureModel();
                }
            }
            else
            {
                return;
            }

            bool bPrevPoint = true;
            double dXYVal = 0;

            //Get the rectangular area that the signature occupies.
            Rectangle rectSignature = signature.rectSignatureBox;

            Rectangle rectBorder = info.Rect.ToFormsRect();
            Point ptPrevWrite = new Point();
            Point ptCurWrite = new Point();

            double dMinX = 0;
            double dMaxX = 0;
            double dMinY = 0;
            double dMaxY = 0;
            bool bFirst = true;

            int nI = 0;

            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 2
            };

            //Leave a margin inside the drawing area.
            rectBorder.Left += 10;
            // Margins are 10 on left and top and 20 on right and bottom. A 300x150 surface gives a
            // box from (10,10) that is 270 wide and 120 high.
            rectBorder.Right -= 20;
            rectBorder.Top += 10;
            rectBorder.Bottom -= 20;

            Point ptNew;

            //Calculate the maximum and minimum extents of the signature, by examining all the signature points.
            foreach (Point pt in signature.pointsArray)
            {
                // (0,0) entries are stroke delimiters, not pen positions, so they are left out of
                // the extents. Otherwise the minimum would be dragged to the origin.
                if ((pt.X != 0) || (pt.Y != 0))
                {
                    if (bFirst)
                    {
                        //Use the first point as both min/max to initialise them.
                        bFirst = false;
                        // The first non-delimiter point seeds all four extents, so the zeros set
                        // above never count as a real point.
                        dMinX = dMaxX = pt.X;
                        dMinY = dMaxY = pt.Y;
                    }
                    else
                    {
                        //Update dMinX and dMaxX, if the point has a more extreme min/max X value.
                        if (pt.X < dMinX)
                        {
                            dMinX = pt.X;
                        }
                        if (pt.X > dMaxX)
                        {
                            dMaxX = pt.X;
                        }

                        //Update dMinY and dMaxY, if the point has a more extreme min/max Y value.
                        if (pt.Y < dMinY)
                        {
                            dMinY = pt.Y;
                        }
                        if (pt.Y > dMaxY)
                        {
                            dMaxY = pt.Y;
                        }
                    }
                }
            }

            //Update the signature rectangle, with the updated widths/heights.
            rectSignature.Width = dMaxX - dMinX;
            // The width and height become the span of the real points. Dividing by them maps each
            // shifted point into the 0..1 range.
            rectSignature.Height = dMaxY - dMinY;

            //Calculate the amount to transform all the points by, so they begin at (0,0). This avoids points to the left of, or above the drawing area, which are not displayed.
            Point ptSubFromAll = new Point(dMinX, dMinY);

            //Create a default point of (0,0).
            Point ptZero = new Point(0, 0);

            //Update all the signature points.
            for (nI = 0; nI < signature.pointsArray.Count; nI++)
            {
                //Don't update any (0,0) point - as these are special stroke delimiters.
                if ((signature.pointsArray[nI].X == 0) && (signature.pointsArray[nI].Y == 0))
                {
                    // Delimiters must stay exactly (0,0) so the drawing loop below still sees them
                    // as stroke breaks.
                    continue;
                }

                //Use the updated point.
                ptNew = signature.pointsArray[nI];

                //X offset.
                ptNew.X -= ptSubFromAll.X;

                //Avoid points that = (0,0).
                if (ptNew.X == 0)
                {
                    // Shifting makes the leftmost point X 0. It is nudged to 1 so a point such as
                    // (0,60) cannot become (0,0) and be read as a stroke break when drawn. For
                    // example, (50,80) with minimum (50,20) becomes (1,60).
                    ptNew.X = 1;
                }

                //Y offset.
                ptNew.Y -= ptSubFromAll.Y;

                //Avoid points that = (0,0).
                if (ptNew.Y == 0)
                {
                    // Same nudge for Y, so the topmost point never turns into a stroke delimiter.
                    ptNew.Y = 1;
                }

                //Update the point in the list.
                signature.pointsArray[nI] = ptNew;
            }

            //Draw the signature from its stored points:-
            foreach (Point pt in signature.pointsArray)
            {
                // This test runs after the shift and nudge, so only the original delimiters match
                // here.
                if (pt.Equals(new Point(0,0)))
                {
                    //A 0,0 point means the pen has left the canvas, and the next point will be the start of a new line.
                    bPrevPoint = true;
                }
                else if (bPrevPoint)
                {
                    //Start of a new line - update the previous point.
                    bPrevPoint = false;

                    //Using an X/Y value, calculate the fraction this represents of the canvas width.
                    dXYVal = pt.X / rectSignature.Width;

                    //dXYVal should be 0 <= dXYVal <= 1.0. Therefore the dXYVal makes this proportion of the width of the canvas.
                    dXYVal *= rectBorder.Width;

                    //Update X coordinate, so it is in the correct place within the border.
                    ptPrevWrite.X = rectBorder.Left + dXYVal;

                    //Repeat for Y coordinate.
                    dXYVal = pt.Y / rectSignature.Height;
                    // Example: X 100 in a 200-wide signature gives 0.5. Times a box width of 270
                    // is 135, and plus Left 10 gives a canvas X of 145. Y is scaled the same way
                    // against the box height.
                    dXYVal *= rectBorder.Height;
                    ptPrevWrite.Y = rectBorder.Top + dXYVal;
                }
                else
                {
                    //Calculate for the current point, in same way as prev point above.
                    dXYVal = pt.X / rectSignature.Width;
                    dXYVal *= rectBorder.Width;
                    ptCurWrite.X = rectBorder.Left + dXYVal;
                    dXYVal = pt.Y / rectSignature.Height;
                    dXYVal *= rectBorder.Height;
                    ptCurWrite.Y = rectBorder.Top + dXYVal;

                    //Draw a line from the previous point to this point.
                    canvas.DrawLine(ptPrevWrite.ToSKPoint(), ptCurWrite.ToSKPoint(), paint);
                    // The end of this segment becomes the start of the next, so consecutive points
                    // form one connected stroke until the next (0,0).
                    ptPrevWrite = ptCurWrite;
                }
            }
        }

    }
}
