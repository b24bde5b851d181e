using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// BTUH is 0 and KW is 1; the tap command steps through them and wraps back to BTUH.
	/// </summary>
	public enum COOLANDHEAT_ENERGYUNITS
	{
		[Description("BTU/h")]
		BTUH,
		[Description("kW")]
		KW
	}
}
