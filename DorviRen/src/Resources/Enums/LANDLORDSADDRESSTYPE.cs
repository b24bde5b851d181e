/*
 * Two choices; each Description holds a line break, splitting its label over two lines.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum LANDLORDSADDRESSTYPE
	{
		[Description("Same as\r\nCustomers")]
		SAMEASCUSOMTER,
		[Description("Different than\r\nCustomers")]
		DIFFERENTTHANCUSTOMERS
	}
}
