using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Values are picker indices from BTU as 0, the default 'From' unit.
	/// </summary>
	public enum ENERGYUNITS
	{
		[Description("BTU")]
		BTU,
		[Description("Joules")]
		JOULES,
		[Description("kJ")]
		KJ,
		[Description("kWh")]
		KWH,
		[Description("m3")]
		M3
	}
}
