using System.ComponentModel;

namespace DorviRen.Resources.Enums
{
	/// <summary>
	/// N_k is k, the range number the meter uses: the range steps count on these numbers. _krng is
	/// the range read back from the meter, the digit k - 1, so _1rng to _8rng equal N_0 to N_7.
	/// Each Description is the code sent after ClampMeter_Command.SET_BT_RNG_REF.
	/// </summary>
	public enum CLAMP_METER_RNG_STATE
	{
		NONE = -1,
		[Description("0")]
		N_0 = 0,
		[Description("1")]
		N_1 = 1,
		[Description("2")]
		N_2 = 2,
		[Description("3")]
		N_3 = 3,
		[Description("4")]
		N_4 = 4,
		[Description("5")]
		N_5 = 5,
		[Description("6")]
		N_6 = 6,
		[Description("7")]
		N_7 = 7,
		[Description("0")]
		_1rng = N_0,
		[Description("1")]
		_2rng = N_1,
		[Description("2")]
		_3rng = N_2,
		[Description("3")]
		_4rng = N_3,
		[Description("4")]
		_5rng = N_4,
		[Description("5")]
		_6rng = N_5,
		[Description("6")]
		_7rng = N_6,
		[Description("7")]
		_8rng = N_7,
		[Description("8")]
		_9rng = 8,
		[Description("9")]
		_10rng = 9,
		[Description("AUTO")]
		AUTO = 10,
		OPEN = 11
	}
}
