/*
 * Rotary switch positions the clamp meter can report, from OFF through its voltage, current, power
 * and measurement modes.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// NONE is 0. Each Description is the title shown over the main value.
	/// </summary>
	public enum CLAMPMETER_ROTARY_STATE
	{
		/// <summary>
		/// NONE has an empty Description, so it shows no title.
		/// </summary>
		[Description("")]
		NONE,
		[Description("OFF")]
		OFF,
		[Description("ACV")]
		ACV,
		/// <summary>
		/// The _UB and _ROT members are unbalance and rotation variants, written out in full in
		/// their Descriptions.
		/// </summary>
		[Description("ACV Unbalance")]
		ACV_UB,
		[Description("ACV Rotate")]
		ACV_ROT,
		[Description("DCV")]
		DCV,
		[Description("Volt")]
		VOLT,
		[Description("ACA")]
		ACA,
		[Description("ACA Unbalance")]
		ACA_UB,
		[Description("DCA")]
		DCA,
		[Description("uA")]
		uA,
		[Description("AC kW")]
		AC_KW,
		[Description("AC kVA")]
		AC_KVA,
		[Description("AC kVAr")]
		AC_KVAr,
		[Description("DC kW")]
		DC_KW,
		[Description("OHM")]
		OHM,
		[Description("BEEP")]
		BEEP,
		[Description("DIODE")]
		DIODE,
		[Description("CAP")]
		CAP,
		[Description("Hz")]
		HZ,
		[Description("TEMP")]
		TEMP
	}
}
