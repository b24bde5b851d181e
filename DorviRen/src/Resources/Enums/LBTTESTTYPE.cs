/*
 * Test types with display names; UNASSIGNED is 0, so an unset value reads as Unassigned Test.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum LBTTESTTYPE
	{
		[Description("Unassigned Test")]
		UNASSIGNED,
		[Description("Let-By Test")]
		LETBYTEST,
		[Description("Stabilisation Period")]
		STABILISATIONPERIOD,
		[Description("Tightness Test")]
		TIGHTNESSTEST
	}
}
