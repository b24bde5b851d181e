using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// RETURNAIR is 0, the default.
	/// </summary>
	public enum DUCTFLOW
	{
		[Description("Return Air")]
		RETURNAIR,
		[Description("Supply Air")]
		SUPPLYAIR
	}
}
