/*
 * Tracks chip bets per button against a maximum and the player's balance, showing the balance
 * minus pending bets without changing the stored balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class TigerPrawnCrabMain : MonoBehaviour {
	public static TigerPrawnCrabMain Instance;

	public Text TextBalance;
	public Text TextTotalBet;
	public Text TextTotalWin;
	public Text TextNPayRate;
	public Text TextDPayrate;
	public int NPayrate;
	public int DPayrate;
	public int MaxBet;
	public int[] ChipValue;
	public int TotalDice;

	//chip
	private int currentChipValue;
	public GameObject[] BetButtons;

	private int totalBet;
	private int[] result;
	public int[] CurrentBets;



	// Use this for initialization
	void Start () {
		Instance = this;
		// ChipValue needs at least one entry, and the first one is the default chip.
		currentChipValue = ChipValue[0];
		result = new int[TotalDice];
		Reset();
	}

	public void PlaceBet (int i) {
		// Sized lazily on the first bet, with one slot per bet button.
		if (CurrentBets == null || CurrentBets.Length == 0) {
			CurrentBets = new int[BetButtons.Length];
		}
		// For example, with MaxBet 100, totalBet 90 and a chip of 20, the total of 110 is over the
		// limit and the bet is refused.
		if (totalBet + currentChipValue > MaxBet) {
			print("max bet");
			return;
		}
		// Pending bets count against the balance, so a balance of 50 with 40 already bet refuses a
		// chip of 20.
		if (MainController.Instance().balance - totalBet - currentChipValue < 0) {
			print("no money");
			return;
		}
		CurrentBets[i] += currentChipValue;
		totalBet += currentChipValue;
		UpdateBetsInfo();
	}

	private void UpdateBetsInfo () {
		TextTotalBet.text = totalBet.ToString();
		TextBalance.text = (MainController.Instance().balance - totalBet).ToString();
	}

	private void Reset () {
		totalBet = 0;
		TextBalance.text = MainController.Instance().balance.ToString();
		TextTotalBet.text = TextTotalWin.text = "0";
	}

	public void ChangeChipValue (int i) {
		currentChipValue = ChipValue[i];
	}
}
