/*
 * Kinds of reading: pressures, gases, temperatures, ratio and efficiency.
 */
namespace DorviRen.Resources.Enums
{
	public enum FGAREADINGTYPE
	{
		Pressure,
		Pressure2,
		CO,
		CO2,
		Ratio,
		O2,
		XAir,
		Temp1,
		Temp2,
		TempDiff,
		Efficiency,
		NO,
		NOx,
	}
}
