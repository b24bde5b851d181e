namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// The values are the first byte read back from the pump flow characteristic. 0 is normal
	/// flow, so it has no member.
	/// </summary>
	public enum DC710DC711_PUMP_FLOW_RB_VALUE
	{
		LOW_FLOW = 1,
		LEAK = 2
	}
}
