/*
 * Read-only list entry that pairs a unit name with a font size and a color, all fixed once the
 * constructor runs.
 */
using Xamarin.Forms;

namespace DorviRen.Models.VacuumgaugeModels
{
    public class UnitListModel
    {
        public string Unit { get; }

        public int FontSize { get; }

        public Color UnitColor { get; }

        public UnitListModel(string unit, Color color, int fontsize = 20)
        {
            Unit = unit;
            FontSize = 20;
            UnitColor = Color.Default;
        }
    }
}
