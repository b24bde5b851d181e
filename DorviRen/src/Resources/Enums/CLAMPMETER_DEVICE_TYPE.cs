/*
 * Clamp meter device types, with None as the no-device choice.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// None is 0, the default.
	/// </summary>
	public enum CLAMPMETER_DEVICE_TYPE
	{
		[Description("None")]
		None,
		[Description("OBDELIA282")]
		OBDELIA282,
		/// <summary>
		/// The Description drops the member's _BT suffix.
		/// </summary>
		[Description("OBDELIA285")]
		OBDELIA285_BT,
		[Description("OBDELIA287")]
		OBDELIA287,
		[Description("F902")]
		F902,
		[Description("DC")]
		DC
	}
}
