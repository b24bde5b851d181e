/*
 * Six pressure units with display labels; PSI is pinned to 0, so default(HIGHPRESSUREUNITS) is
 * PSI.
 */
using System.ComponentModel;
namespace DorviRen.Resources.Enums
{
	public enum HIGHPRESSUREUNITS
	{
		[Description("PSI")]
		PSI = 0,
		[Description("Bar")]
		BAR,
		[Description("MPa")]
		MPA,
		[Description("kPa")]
		KPA,
		[Description("inHg")]
		INHG,
		[Description("mmHg")]
		MMHG,

	}
}
