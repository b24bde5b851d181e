using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// OBDELIA is 0, the default; the others are set by entering their company code.
	/// </summary>
	public enum CUSTOMID
	{
		[Description("OBDELIA")]
		OBDELIA,
		[Description("Renlemex Beck")]
		LOWRIBECK,
		[Description("Calriria Energy Services")]
		CALRIRIAENERGYSERVICES
	}
}
