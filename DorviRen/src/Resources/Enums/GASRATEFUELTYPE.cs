/*
 * A single choice, natural gas, with its display name.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum GASRATEFUELTYPE
	{
		[Description("Natural Gas")]
		NATURALGAS,
	}
}
