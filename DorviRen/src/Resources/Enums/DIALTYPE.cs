using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// DIAL1FT3PERREV is 0, the only gas meter dial listed.
	/// </summary>
	public enum DIALTYPE
	{
		[Description("1 ft³ per Rev")]
		DIAL1FT3PERREV
	}
}
