using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// NET is 0 and GROSS is 1; the tap command steps through them and wraps back to NET.
	/// </summary>
	public enum EFFICIENCY
	{
		[Description("Net Efficiency")]
		NET,
		[Description("Gross Efficiency")]
		GROSS
	}
}
