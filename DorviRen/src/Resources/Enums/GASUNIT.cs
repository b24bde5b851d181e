/*
 * Two rate units with their display labels, kw/h and m3/h.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum GASUNIT
	{
		[Description("kw/h")]
		KW_H,
		[Description("m3/h")]
		M3_H
	}
}
