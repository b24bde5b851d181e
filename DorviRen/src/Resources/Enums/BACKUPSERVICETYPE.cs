using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// Dropbox is 0, the default backup service.
	/// </summary>
	public enum BACKUPSERVICETYPE
	{
		[Description("Dropbox")]
		Dropbox,
		[Description("Google Drive")]
		GoogleDrive,
		[Description("OneDrive")]
		OneDrive
	}
}
