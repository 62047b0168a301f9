/*
 * Enumerates sound effect names; None comes first, so it is the zero default.
 */
using UnityEngine;

namespace com.belvaro {
	public enum SoundEffectName {
		None,
		Detonate,
		Heal,
		YourTurn,
		AddTrade,
		Victory,
		Beep,
		Click,
		ElevatorDing
	}

}
