using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Values are picker indices from MS as 0; the tap commands step through them and wrap back
	/// to MS, so they must stay contiguous.
	/// </summary>
	public enum AIR_VELOCITYUNITS
	{
		[Description("m/s")]
		MS,
		[Description("km/h")]
		KPH,
		[Description("mph")]
		MPH,
		[Description("ft/min")]
		FPM,
		[Description("knots")]
		KNOTS
	}
}
