using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// UNITEDKINGDOM is 0, so an unset location reads as UK.
	/// </summary>
	public enum LOCATION
	{
		[Description("UK")]
		UNITEDKINGDOM,
		[Description("North America")]
		NORTHAMERICA,
		[Description("Canada")]
		CANADA,
		[Description("Rest of the World")]
		RESTOFTHEWORLD
	}

}
