/*
 * Gross or net heat input, each with its display label.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum HEATINPUTTYPE
	{
		[Description("Gross")]
		GROSS,
		[Description("Net")]
		NET
	}
}
