/*
 * Unit systems: metric, a second metric and imperial, with labels.
 */
using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	public enum GASRATETYPE
	{
		[Description("Metric")]
		METRIC,
		[Description("Metric 2")]
		METRIC2,
		[Description("Imperial")]
		IMPERIAL
	}
}
