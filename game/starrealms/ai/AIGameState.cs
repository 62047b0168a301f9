/*
 * Declares two enums: a player side that includes Null, and a choice between counting and taking
 * the maximum.
 */
namespace starrealms.ai {
	public enum CardPlayer {
		Self,
		Opponent,
		Null
	}

	public enum CountCardOp {
		Count,
		Max
	}

}
