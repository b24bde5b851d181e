using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// ENABLED is 0, the default; values are picker indices.
	/// </summary>
	public enum ENABLEDISABLE
	{
		[Description("Enabled")]
		ENABLED,
		[Description("Disabled")]
		DISABLED
	}
}
