/*
 * Three choices: NEXT at 0, then REPORT and PASSED.
 */
namespace DorviRen.Resources.Enums
{
	public enum NEXTORREPORTORPASSED
	{
		NEXT,
		REPORT,
		PASSED
	}
}
