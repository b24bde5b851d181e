using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// NONE is 0. Each Description is the code sent after ClampMeter_Command.SET_BT_REC; OPEN is
	/// a button action and has none.
	/// </summary>
	public enum CLAMP_METER_REC_STATE
	{
		NONE,
		[Description("OFF")]
		OFF,
		[Description("ON")]
		ON,
		[Description("MAX")]
		MAX,
		[Description("MIN")]
		MIN,
		[Description("AVG")]
		AVG,
		OPEN
	}
}
