/*
 * Represents one betting slot: it shows its icon and colour sprites from the main controller,
 * holds the slot's bet and pay rate, and toggles a grey mask to blink. BetScreen and ResultScreen
 * switch between taking bets and showing results, and Win blinks repeatedly until the next
 * BetScreen or until the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuKongBetButton : MonoBehaviour {
	public int Type;
	public int Colour;

	public Text PayRate;
	public Text Bet;

	public Image Icon;
	public Image Background;
	public Image Mask;

	public Image[] BackgroundText;

	public bool IsPBT;

	public Image[] ImageMask;
	public Text[] TextMask;

	public bool RandomizePayRate;
	public int PayrateMax;
	public int PayrateMin;


	private float currentBet;
	private float currentPayRate;

	// Use this for initialization
	void Start () {
		//Set the button properties
		if (!IsPBT)
			Icon.sprite = WukongMainController.Instance.Icons[Type];
		else {
			Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
			Icon.sprite = WukongMainController.Instance.PBTIcons[Type];
		}
		foreach (Image b in BackgroundText) {
			b.sprite = WukongMainController.Instance.BetTextBackground[Colour];
		}
		Background.sprite = WukongMainController.Instance.ColorBackground[Colour];
	}

	public void ResultScreen () {
		Mask.enabled = false;
		Blink();
		GetComponent<Button>().interactable = false;
	}

	public void BetScreen () {
		if (RandomizePayRate) {
			// Integer Random.Range excludes the maximum, so a min of 2 and a max of 5 yield 2, 3
			// or 4.
			currentPayRate = Random.Range(PayrateMin, PayrateMax);
		} else {
			currentPayRate = PayrateMin;
		}
		
		PayRate.text = currentPayRate.ToString();
		Mask.enabled = true;
		// The mask was just enabled, so Blink turns it off and sets all masked colours to white.
		// In ResultScreen the same call leaves the mask on and grey.
		Blink();
		GetComponent<Button>().interactable = true;
		ClearBet();

		if (IsInvoking("Blink")) {
			CancelInvoke("Blink");
		}
	}

	public void Win () {
		InvokeRepeating("Blink", 0, 0.5f);
	}

	private void OnDisable () {
		if (IsInvoking("Blink")) {
			CancelInvoke("Blink");
		}
	}

	private void Blink () {
		Mask.enabled = !Mask.enabled;
		foreach (Image m in ImageMask) {
			m.color = Mask.enabled ? new Color(0.5f, 0.5f, 0.5f, 1) : new Color(1, 1, 1, 1);
		}
		foreach (Text m in TextMask) {
			m.color = Mask.enabled ? new Color(0.5f, 0.5f, 0.5f, 1) : new Color(1, 1, 1, 1);
		}
	}
	public void AddBet () {
		WukongMainController.Instance.GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("button"));
		if (!WukongMainController.Instance.EnoughCredit ()) {
			return;
		}
		// This slot's bet must stay within both MaxBetPerSlot and MaximumBet: with a chip of 5, a
		// bet of 45 rises to 50 under limits of 50, and further presses are then refused.
		if (currentBet + WukongMainController.Instance.CurrentChipValue <= WukongMainController.Instance.MaxBetPerSlot &&
			currentBet + WukongMainController.Instance.CurrentChipValue <= WukongMainController.Instance.MaximumBet) {
			currentBet += WukongMainController.Instance.CurrentChipValue; 
			WukongMainController.Instance.UpdateTotalBet(1);
			Bet.text = currentBet.ToString();
		}
	}

	public void Rebet (float bet) {
		currentBet = bet;
		Bet.text = currentBet.ToString();
	}

	public void ClearBet () {
		currentBet = 0;
		Bet.text = "0";
	}

	public float GetPayRate () {
		return currentPayRate;
	}

	public float GetBet () {
		return currentBet;
	}

	public float GetWin () {
		// The payout is bet times rate, so a bet of 10 at rate 3 returns 30.
		return currentBet * currentPayRate;
	}
}
