/*
 * Reading slots: UNASSIGNED at 0, then INITIAL, FINAL and DIFF.
 */
namespace DorviRen.Resources.Enums
{
	public enum LBTREADINGTYPE
	{
		UNASSIGNED,
		INITIAL,
		FINAL,
		DIFF
	}
}
