using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Sun WuKong table: the sprites its buttons, ring icons and history share, the chip in hand
/// and the stake placed this round.
/// </summary>
public class WukongMainController : MonoBehaviour {

	/// <summary>
	/// Set in Awake, because the buttons' and icons' Start read it.
	/// </summary>
	public static WukongMainController Instance { get; private set; }

	// By icon type.
	public Sprite[] Icons;
	// By PBT outcome.
	public Sprite[] PBTIcons;
	// By colour.
	public Sprite[] BetTextBackground;
	public Sprite[] ColorBackground;
	public Sprite[] CircleBackground;
	public Sprite[] SpinCircleWinBackground;

	// The chip in hand, set by WuKongBetAmountController.
	public float CurrentChipValue;
	// Largest stake on one button, and on the table in all.
	public float MaxBetPerSlot;
	public float MaximumBet;

	public Text TextTotalBet;

	private float totalBet;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// True when both balances, less what is already staked this round, cover one more chip.
	/// </summary>
	public bool EnoughCredit() {
		return MainController.Instance().balance + MainController.Instance().balance2 - totalBet >= CurrentChipValue;
	}

	/// <summary>
	/// Adds chips chips of the current value to the round's stake and shows the total.
	/// </summary>
	public void UpdateTotalBet(int chips) {
		totalBet += chips * CurrentChipValue;
		TextTotalBet.text = totalBet.ToString();
	}
}
