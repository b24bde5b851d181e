using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Each Description is the command text sent to the clamp meter; the sender adds "@" and "\r\n".
	/// SET_BT_FUN, SET_BT_REC and SET_BT_RNG_REF end in "=" and take the code that follows. NONE is 0
	/// and means no command is pending.
	/// </summary>
	public enum ClampMeter_Command
	{
		NONE,
		[Description("ROTGET")]
		ROTGET,
		[Description("READ_SINGLE")]
		READ_SINGLE,
		[Description("READ_ON")]
		READ_ON,
		[Description("READ_OFF")]
		READ_OFF,
		[Description("GET_BT_FUN")]
		GET_BT_FUN,
		[Description("GET_BT_HOLD")]
		GET_BT_HOLD,
		[Description("GET_BT_INRUSH")]
		GET_BT_INRUSH,
		[Description("GET_BT_LIT")]
		GET_BT_LIT,
		[Description("GET_BT_REC")]
		GET_BT_REC,
		[Description("GET_BT_REL")]
		GET_BT_REL,
		[Description("GET_BT_RNG")]
		GET_BT_RNG,
		[Description("SET_BT_FUN=")]
		SET_BT_FUN,
		[Description("SET_BT_HOLD_ON")]
		SET_BT_HOLD_ON,
		[Description("SET_BT_HOLD_OFF")]
		SET_BT_HOLD_OFF,
		[Description("SET_BT_INRUSH_ON")]
		SET_BT_INRUSH_ON,
		[Description("SET_BT_INRUSH_OFF")]
		SET_BT_INRUSH_OFF,
		[Description("SET_BT_LIT_ON")]
		SET_BT_LIT_ON,
		[Description("SET_BT_LIT_OFF")]
		SET_BT_LIT_OFF,
		[Description("SET_BT_REC=")]
		SET_BT_REC,
		[Description("SET_BT_REL_ON")]
		SET_BT_REL_ON,
		[Description("SET_BT_REL_OFF")]
		SET_BT_REL_OFF,
		[Description("SET_BT_RNG_AUTO")]
		SET_BT_RNG_AUTO,
		[Description("SET_BT_RNG_MANUAL")]
		SET_BT_RNG_MANUAL,
		[Description("SET_BT_RNG_REF=")]
		SET_BT_RNG_REF
	}
}
