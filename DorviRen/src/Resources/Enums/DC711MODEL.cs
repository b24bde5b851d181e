using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// The numbers are the model codes the DC711 answers to FACTORYCMD.GETMODEL: Default is 0,
	/// NO and HCO are 1 and 2, and NO_HCO is 3 (both options). None (-1) means no model was read.
	/// </summary>
	public enum DC711MODEL
	{
		[Description("None")]
		None = -1,
		[Description("Default")]
		Default = 0,
		[Description("NO")]
		NO = 1,
		[Description("HCO")]
		HCO = 2,
		[Description("NO & HCO")]
		NO_HCO = 3
	}
}
