namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// OKMESSAGE is 0, the default alert type.
	/// </summary>
	public enum ALERTPAGETYPE
	{
		OKMESSAGE,
		REMINDERMESSAGE,
		INITPURGE,
		PURGEERROR,
		CALDATEOVERDUE,
		FLOWERROR,
		HIGHCOLEVELALERT
	}
}
