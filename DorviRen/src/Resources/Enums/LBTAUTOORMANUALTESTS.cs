/*
 * Auto or manual test choice; UNASSIGNED is 0, with empty display text.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum LBTAUTOORMANUALTESTS
	{
		[Description("")]
		UNASSIGNED,
		[Description("Automatic Tests")]
		AUTOMATICTESTS,
		[Description("Manual Tests")]
		MANUALTESTS
	}
}
