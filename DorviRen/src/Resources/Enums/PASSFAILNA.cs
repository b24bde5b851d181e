/*
 * Pass, fail or N/A; NOTSET is -1, so PASS is 0 and NA is 2.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum PASSFAILNA
	{
		[Description("Not Set")]
		NOTSET = -1,
		[Description("Pass")]
		PASS,
		[Description("Fail")]
		FAIL,
		[Description("N/A")]
		NA
	}
}
