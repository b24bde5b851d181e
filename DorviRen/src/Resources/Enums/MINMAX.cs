/*
 * Min or max choice, each labelled; MIN is 0.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum MINMAX
	{
		[Description("Min")]
		MIN,
		[Description("Max")]
		MAX
	}
}
