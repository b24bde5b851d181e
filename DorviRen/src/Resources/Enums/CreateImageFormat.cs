using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// The Description is the file extension given to the image file.
	/// </summary>
	public enum CreateImageFormat
	{
		[Description("jpg")]
		JPEG,
		[Description("png")]
		Png
	}
}
