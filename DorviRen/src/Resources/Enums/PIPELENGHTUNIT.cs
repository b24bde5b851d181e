/*
 * Pipe length in metres or feet, labelled; METRES is 0.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum PIPELENGHTUNIT
	{
		[Description("Metres")]
		METRES,
		[Description("Feet")]
		FEET
	}
}
