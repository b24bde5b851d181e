/*
 * Two decimal-place choices, each with display text in its Description.
 */
using System;
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum FGAO2CO2DPS
	{
		[Description("1 Decimal Place")]
		DP1,
		[Description("2 Decimal Places")]
		DP2
	}

}
