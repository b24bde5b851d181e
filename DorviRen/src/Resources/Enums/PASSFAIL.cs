/*
 * Pass or fail, with NOTSET at -1 so PASS is 0.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum PASSFAIL
	{
		[Description("Not Set")]
		NOTSET = -1,
		[Description("Pass")]
		PASS,
		[Description("Fail")]
		FAIL
	}
}
