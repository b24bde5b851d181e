using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// OFF is 0, the default.
	/// </summary>
	public enum CLAMP_METER_REL_STATE
	{
		[Description("OFF")]
		OFF,
		[Description("ON")]
		ON,
		[Description("REF")]
		REF
	}
}
