/*
 * Shows the win count-up, coin burst, free-spin banner and auto-spin indicator. Its public methods
 * match the message names SlotMachineController sends through SendMessage, and HideWinCredit calls
 * back into the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SlotMachineEffect : MonoBehaviour {
	public GameObject GroupWin;
	public GameObject GroupFreeSpin;
	public GameObject GroupAutoSpin;
	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextTotalWin;
	public TextMeshProUGUI AnimationWinText;

	public ParticleSystem ParticleCoin;
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// args[0] is the amount counted up to and args[1] the duration in seconds, both converted from boxed
	/// floats.
	/// </summary>
	public void WinCredit(object[] args)
	{
		GroupWin.SetActive(true);

		// Counts from 0 up to the win amount over the given time, passing each value to
		// UpdateWinText.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from",0,
			"to",System.Convert.ToSingle(args[0]),
			"time",System.Convert.ToSingle(args[1]),
			"onupdate","UpdateWinText")
		);
	}

	public void ExplodeCoin()
	{
		iTween.PunchPosition(AnimationWinText.gameObject,iTween.Hash(
			"y",0.5f,
			"time",0.5f));

		// The integer overload of Random.Range excludes its upper bound, so 5 to 9 coins are
		// emitted.
		ParticleCoin.Emit(Random.Range(5,10));
	}

	public void WinCreditEnd()
	{
		GroupWin.SetActive(false);
	}

	public void UpdateWinText(float v)
	{
		// Drops the fraction, so 12.75 shows as "$ 12".
		AnimationWinText.text = "$ "+((int)v);
	}

	public void HideWinCredit()
	{
		print ("HideWinCredit");
		SlotMachineController.instance.AfterEffect();
	}

	public void WinFreeSpin()
	{
		GroupFreeSpin.SetActive(true);
		// Plays the FreeSpin state on layer 1 starting at normalized time 1, its end.
		GroupFreeSpin.GetComponent<Animator>().Play("FreeSpin",1,1f);
	}

	public void HideFreeSpin()
	{
		GroupFreeSpin.SetActive(false);
	}

	public void ToggleAutoSpin(bool on)
	{
		GroupAutoSpin.GetComponent<Animator>().enabled = on;
	}

	public void AnimateBalance()
	{
		float balance = float.Parse(TextBalance.text);
		float win = float.Parse(TextTotalWin.text);

		// Takes 1 second plus 0.001 s per unit won, so a win of 500 runs 1.5 seconds.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from",balance,
			"to",(balance+win),
			"time",(1+(win*0.001f)),
			"easetype","linear",
			"onupdate","AnimatingBalance"));
	}

	public void AnimateBalanceEnd()
	{
		// Stops every iTween on this object, so the win count-up stops as well.
		iTween.Stop(gameObject);
	}

	void AnimatingBalance(float v)
	{
		TextBalance.text = ((int)v).ToString();
	}

	void AnimatingTotalWin(float v)
	{
		TextTotalWin.text = ((int)v).ToString();
	}
}
