/*
 * Plays win and free-spin popups through its Animator and counts numbers up on TextMeshPro labels
 * with iTween value tweens, which call their onupdate and oncomplete methods by name on this
 * GameObject. Each popup schedules its own hide with Invoke.
 */
using UnityEngine;
using TMPro;

public class SlotMachineStoneEffect : MonoBehaviour {
	public GameObject AnimationFreeSpin;
	public GameObject AnimationWinCredit;
	public GameObject GroupWinBet;

	public TextMeshProUGUI AnimationWinText;
	public TextMeshProUGUI TextWinAmount;
	public TextMeshProUGUI TextBalance;

	// Use this for initialization
	void Start () {

	}

	public void WinCredit (float credit) {
		gameObject.SetActive(true);
		AnimationFreeSpin.SetActive(false);
		GetComponent<Animator>().enabled = true;
		GetComponent<Animator>().Play("WinCredit");
		Invoke("HideWinCredit", 3f);
		// Counts the popup text from 0 up to the credit over 2 seconds while the animation plays,
		// and the popup hides at 3 seconds.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", credit, "time", 2, "onupdate", "UpdateWinText"));
	}

	public void AnimateText (float winAmount) {
		iTween.ValueTo(gameObject, iTween.Hash ("from", 0, "to", winAmount, "delay", 0.4f, "onupdate", "UpdateWinText"));
	}

	public void UpdateWinText (float v) {
		AnimationWinText.text = "$ " + v.ToString();
	}

	public void HideWinCredit () {
		print("HideWinCredit");
		GetComponent<Animator>().enabled = false;
		AnimationWinCredit.SetActive(false);
	}

	public void WinFreeSpin () {
		gameObject.SetActive(true);
		AnimationWinCredit.SetActive(false);
		GetComponent<Animator>().enabled = true;
		GetComponent<Animator>().Play("FreeSpin");
		Invoke("HideFreeSpin", 2f);
	}

	public void HideFreeSpin () {
		GetComponent<Animator>().enabled = false;
		AnimationFreeSpin.SetActive(false);
	}

	public void AnimateBalance () {
		// The label must hold a parseable number or float.Parse throws. The duration grows with
		// the win: a win of 500 gives 1 + 0.5 = 1.5 seconds.
		float balanceFrom = float.Parse(TextBalance.text);
		float winAmount = SlotMachineStoneAgeController.instance.winAmount;
		iTween.ValueTo(gameObject, iTween.Hash (
			"from", balanceFrom, 
			"to", balanceFrom + winAmount, 
			"time", 1 + (winAmount * 0.001f), 
			"easetype", "linear", 
			"onupdate", "AnimatingBalance", 
			"oncomplete", "AnimateBalanceDone"));
	}

	public void AnimateBalanceEnd () {
		// Stops every iTween on this object, freezing whichever count-up is running.
		iTween.Stop(gameObject);
	}

	private void AnimatingBalance (float v) {
		TextBalance.text = ((int)v).ToString("f2");
	}

	private void AnimateBalanceDone () {
		TextWinAmount.text = "+ " + SlotMachineStoneAgeController.instance.winAmount.ToString();
		// Full alpha reveals the win amount, and AnimateEnd sets the alpha back to 0.
		TextWinAmount.color = new Color(1f, 1f, 1f, 1f);
	}

	private void AnimateEnd () {
		TextWinAmount.color = new Color(1f, 1f, 1f, 0f);
	}

	private void HideInfo (bool b) {
	}
}
