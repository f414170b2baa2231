using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pair button "Bet a-b" of the Monkey race: shows its payout for this round and the stake
/// placed on it. A click places the current chip (MonkeyMain.BetAmount) on the pair.
/// </summary>
public class MonkeyBetButton : MonoBehaviour {

	public Text PayoutText;
	public Text BetText;
	public Image ButtonImage;
	// 0 the normal look, 1 the winning pair's look.
	public Sprite[] Sprites;

	private int payout;
	private int currentBet;

	public void SetPayout(int p) {
		payout = p;
		PayoutText.text = payout.ToString();
	}

	public int GetPayout() {
		return payout;
	}

	public int GetCurrentBet() {
		return currentBet;
	}

	public void ChangeSprite(int i) {
		ButtonImage.sprite = Sprites[i];
	}

	public void ClearBet() {
		currentBet = 0;
		BetText.text = currentBet.ToString();
	}

	/// <summary>
	/// The button's click. The chip is placed only when both balances, less what is already
	/// staked this round, cover it; the stake is then recorded for Undo and the race can start.
	/// </summary>
	public void AddBet() {
		MonkeyMain main = MonkeyMain.Instance();
		if (!main.CanBet()) {
			if (MainController.Instance().CurrentLanguage == MainController.Language.English) ErrorNoticeController.Instance.DisplayError("You don't have enough credit to place more bet.");
			else ErrorNoticeController.Instance.DisplayError("您不够余额下注。");
			return;
		}
		int amount = main.BetAmount;
		currentBet += amount;
		BetText.text = currentBet.ToString();
		main.BetPlaced(amount);
		main.RegisterBetHistory(this, amount);
		main.StartRaceButton.GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Takes back a stake recorded by RegisterBetHistory.
	/// </summary>
	public void UndoBet(int amount) {
		currentBet -= amount;
		BetText.text = currentBet.ToString();
		MonkeyMain.Instance().CancelBet(amount);
	}
}
