using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// NONE is 0. Each Description is the function code sent after ClampMeter_Command.SET_BT_FUN;
	/// OPEN and LONG are button actions, not functions, and have none.
	/// </summary>
	public enum CLAMP_METER_FUN_STATE
	{
		NONE,
		OPEN,
		LONG,
		[Description("ACV")]
		ACV,
		[Description("UBV")]
		ACV_UBV,
		[Description("ROT")]
		ACV_ROT,
		[Description("DCV")]
		DCV,
		[Description("ACA")]
		ACA,
		[Description("HZ")]
		ACA_HZ,
		[Description("UBA")]
		ACA_UBA,
		[Description("DCA")]
		DCA,
		[Description("ACW")]
		AC_KW,
		[Description("VA")]
		AC_KVA,
		[Description("VAR")]
		AC_KVAR,
		[Description("DCW")]
		DC_KW,
		[Description("OHM")]
		OHM,
		[Description("BEEP")]
		BEEP,
		[Description("DIO")]
		DIODE,
		[Description("DEGC")]
		DEGC,
		[Description("DEGC")]
		TEMP_C,
		[Description("DEGF")]
		TEMP_F,
		[Description("DEGC")]
		TEMP_DEGC,
		[Description("DEGF")]
		TEMP_DEGF
	}
}
