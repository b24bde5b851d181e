/*
 * Four length units, two metric and two imperial, each with its display label.
 */
using System.ComponentModel;
using Plugin.InputKit.Shared.Configuration;

namespace DorviRen.Resources.Enums
{
	public enum LENGTHUNITS
	{
		[Description("cm")]
		CM,
		[Description("m")]
		M,
		[Description("inch")]
		INCH,
		[Description("feet")]
		FEET
	}
}
