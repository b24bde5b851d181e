using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// LIST is 0, the default; values are picker indices.
	/// </summary>
	public enum FGALAYOUTTYPE
	{
		[Description("List")]
		LIST,
		[Description("Compact List")]
		COMPACTLIST,
		[Description("Custom TPI")]
		CUSTOMTPI
	}
}
