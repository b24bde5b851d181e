/*
 * Three actions: read, reset to default, or zero calibration.
 */
namespace DorviRen.Resources.Enums
{
	public enum FIELDZEROTYPE
	{
		READ,
		RESETTODEFAULT,
		ZEROCAL
	}
}
