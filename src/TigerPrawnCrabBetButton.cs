/*
 * Holds one bet button's integer Bet, and Reset has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class TigerPrawnCrabBetButton : MonoBehaviour {
	public int Bet;

	public void Reset () {
	}
}
