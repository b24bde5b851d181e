/*
 * Result states: SUCCESS at 0, then FAILURE and INCOMPLETE.
 */
namespace DorviRen.Resources.Enums
{
	public enum OUTCOME
	{
		SUCCESS,
		FAILURE,
		INCOMPLETE
	}
}
