/*
 * Six views, from landlord's address through to sign-off.
 */
namespace DorviRen.Resources.Enums
{
	public enum GASSAFETYRECORDVIEWS
	{
		LANDLORDSADDRESS,
		APPLIANCEINSPECTIONS,
		FINALCHECKS,
		NEXTSAFETYCHECK,
		REPORTTITLE,
		SIGNOFF
	}
}
