/*
 * Gas choices, natural or propane, each with display text.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum GASTYPE
	{
		[Description("Natural")]
		NATURAL,
		[Description("Propane")]
		PROPANE
	}
}
