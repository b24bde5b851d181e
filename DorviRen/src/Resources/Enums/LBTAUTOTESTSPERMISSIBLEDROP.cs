/*
 * Five permissible drop bands, +/- 0.25 to 8 mBar, smallest first.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum LBTAUTOTESTSPERMISSIBLEDROP
	{
		[Description("+/- 0.25 mBar")]
		MBAR_PLUSMINUS_0_25,
		[Description("+/- 1 mBar")]
		MBAR_PLUSMINUS_1,
		/// <summary>
		/// Underscores in the name mark the decimal point, so 2_5 is 2.5.
		/// </summary>
		[Description("+/- 2.5 mBar")]
		MBAR_PLUSMINUS_2_5,
		[Description("+/- 4 mBar")]
		MBAR_PLUSMINUS_4,
		[Description("+/- 8 mBar")]
		MBAR_PLUSMINUS_8,
	}
}
