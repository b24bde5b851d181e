using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Each Description is the command text written, as UTF-8, to the DC711 factory characteristic;
	/// the reply arrives on the same characteristic.
	/// </summary>
	public enum FACTORYCMD
	{
		[Description("CMD*GETMODEL")]
		GETMODEL
	}
}
