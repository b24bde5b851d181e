using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// XSMALL is 0; values are picker indices, and MEDIUM is the default.
	/// </summary>
	public enum FGALAYOUTFONTSIZE
	{
		[Description("Extra Small")]
		XSMALL,
		[Description("Small")]
		SMALL,
		[Description("Medium")]
		MEDIUM,
		[Description("Large")]
		LARGE,
		[Description("Extra Large")]
		XLARGE
	}
}
