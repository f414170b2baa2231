/*
 * Cycles the chip value through BetAmount on each press, showing it and copying it to the main
 * controller's CurrentChipValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuKongBetAmountController : MonoBehaviour {
	public float[] BetAmount;
	public Text TextAmount;
	private int index;

	// Use this for initialization
	void Start () {
		index = 0;
		if (BetAmount.Length == 0) {
			TextAmount.text = "0";
		} else {
			TextAmount.text = BetAmount[index].ToString();
		}

		// The value is read back from the label, so an empty BetAmount array sets the chip to 0.
		WukongMainController.Instance.CurrentChipValue = float.Parse(TextAmount.text);
	}

	public void ChangeBetAmount () {
		WukongMainController.Instance.GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("button"));
		index ++;
		if (index >= BetAmount.Length)
			index = 0;
		WukongMainController.Instance.CurrentChipValue = BetAmount[index];
		TextAmount.text = BetAmount[index].ToString();
	}
}
