namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// CREATE is 0, the default.
	/// </summary>
	public enum CREATEOREDITTYPE
	{
		CREATE,
		EDIT
	}
}
