/*
 * Twelve fuel choices, each with a display name in its Description attribute, numbered from 0 in
 * declaration order.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum FUELTYPE
	{
		[Description("Natural Gas")]
		NATURALGAS,
		[Description("Light Oil")]
		LIGHTOIL,
		[Description("Heavy Oil")]
		HEAVYOIL,
		[Description("LPG")]
		LPG,
		[Description("Bituminous Coal")]
		BITUMINOUSCOAL,
		[Description("Anthracite Coal")]
		ANTHRACITECOAL,
		[Description("Coke")]
		COKE,
		[Description("Butane")]
		BUTANE,
		[Description("Wood (Dry)")]
		WOODDRY,
		[Description("Bagasse")]
		BAGASSE,
		[Description("Wood Pellet")]
		WOODPELLET,
		/// <summary>
		/// PROPANE comes last at value 11, apart from LPG and BUTANE.
		/// </summary>
		[Description("Propane")]
		PROPANE
	}
}
