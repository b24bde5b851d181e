using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// DISABLED is 0, the default, and ENABLED is 1, so the value reads as a bool through ToBool;
	/// values are picker indices.
	/// </summary>
	public enum ENABLEDISABLE2
	{
		[Description("Disabled")]
		DISABLED,
		[Description("Enabled")]
		ENABLED
	}
}
