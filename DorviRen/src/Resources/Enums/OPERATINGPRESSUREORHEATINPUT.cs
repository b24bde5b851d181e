/*
 * NOTSET is -1; the two real choices have two-line labels naming their units.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum OPERATINGPRESSUREORHEATINPUT
	{
		[Description("Not Set")]
		NOTSET = -1,
		[Description("Operating\r\nPressure (mbars)")]
		OPERATINGPRESSURE,
		[Description("Heat\r\nInput (kW/h)")]
		HEATINPUT
	}
}
