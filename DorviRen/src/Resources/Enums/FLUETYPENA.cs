/*
 * Choices with display text; NOTSET is -1, so OF starts at 0.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum FLUETYPENA
	{
		[Description("Not Set")]
		NOTSET = -1,
		[Description("OF")]
		OF,
		[Description("RS")]
		RS,
		[Description("FL")]
		FL,
		[Description("N/A")]
		NA
	}
}
