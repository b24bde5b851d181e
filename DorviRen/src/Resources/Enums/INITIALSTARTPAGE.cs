/*
 * Start page choice, Home or Scan; Home is 0 and the default.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum INITIALSTARTPAGE
	{
		[Description("Home")]
		HOME,
		[Description("Scan")]
		SCAN
	}
}
