using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// RECTANGULAR is 0, the default duct shape.
	/// </summary>
	public enum DUCTGEOMETRY
	{
		[Description("Rectangular")]
		RECTANGULAR,
		[Description("Round")]
		ROUND
	}
}
