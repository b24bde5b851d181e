using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// The values are stored in the readings table, so append new members at the end. BT608 is 0,
	/// the app's starting device type. Each Description is the model name shown in device info,
	/// report titles and job lists.
	/// </summary>
	public enum DEVICETYPE
	{
		[Description("608BT")]
		BT608,
		[Description("SP620")]
		SP620,
		[Description("605BT")]
		BT605,
		[Description("DC710")]
		DC710,
		[Description("DC711")]
		DC711,
		[Description("SP1000")]
		SP1000,
		[Description("SP323")]
		SP323,
		[Description("SP341")]
		SP341,
		[Description("SP555")]
		SP555,
		[Description("SP565")]
		SP565,
		[Description("SP597")]
		SP597,
		[Description("SP670")]
		SP670,
		[Description("SP700")]
		SP700,
		[Description("SP9080")]
		SP9080,
		[Description("OBDELIA285")]
		OBDELIA285,
		[Description("OBDELIA287")]
		OBDELIA287,
		[Description("Gas Safety Record")]
		GASSAFETYRECORD,
		[Description("Report")]
		REPORT
	}
}
