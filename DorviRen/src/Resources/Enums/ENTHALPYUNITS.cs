using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// BTU_lb is 0 and kJ_kg is 1; the tap command steps through them and wraps back to BTU_lb.
	/// </summary>
	public enum ENTHALPYUNITS
	{
		[Description("BTU/lb")]
		BTU_lb,
		[Description("kJ/kg")]
		kJ_kg
	}
}
