/*
 * Helpers for OxyPlot charts: two pad a value by a tenth to give axis limits, and one links a plot
 * model to its view.
 */
using OxyPlot;

namespace DorviRen.Extentions
{
    public static class ValueExtension
    {
        /// <summary>
        /// Adds a tenth: 50 gives 55, -50 gives -55; zero gives 1.
        /// </summary>
        public static double MaximumLineValue(this double y)
        {
            if(y != 0)
            {
                return y + y / 10;
            } else
            {
                return 1;
            }
        }

        /// <summary>
        /// Positive values drop a tenth (50 gives 45), negative values go a tenth lower (-50 gives
        /// -55), zero gives -1.
        /// </summary>
        public static double MinimunLineValue(this double y)
        {
            if (y != 0)
            {
                if (y < 0)
                {
                    return y + y / 10;
                }
                else
                {
                    return y - y / 10;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Attaches the plot model to the view that shows it.
        /// </summary>
        public static void AttachToView(this PlotModel model, IPlotView view)
        {
            ((IPlotModel)model).AttachPlotView(view);
        }
    }
}
