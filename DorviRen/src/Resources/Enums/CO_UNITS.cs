using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// PPM is 0, the default CO unit.
	/// </summary>
	public enum CO_UNITS
	{
		[Description("PPM")]
		PPM,
		[Description("%")]
		PERCENT
	}
}
