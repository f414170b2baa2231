/*
 * Drives the sicbo presentation: the balance, bet and win labels, the chip selector slide, the
 * dice shake and reveal, and the big-win count-up. StartShakeDice starts a coroutine chain that
 * shakes, reshakes while the dice are stacked, sets the dice to the stored result, swings the
 * camera and then hands control back through SicboController.Instance.CheckResult. AnimateWin
 * chains tweens through named callbacks: a count-up, a move to the win label, then the balance
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;


public class SicboEffect : MonoBehaviour {
	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextWinAmount;
	public TextMeshProUGUI TextBigWin;
	public TextMeshProUGUI TextTotalBet;
	public RectTransform ChipHolder;
	public GameObject CameraParticle;
	public GameObject Shaker;
	public MeshRenderer HolderCap;
	public Image[] ResultDice;
	public GameObject GuidePayRate;

	private int winAmount;
	private float balance;
	public Vector3 CameraInit;
	private int[] result;

	public Vector3 CameraReveal;


	void Start()
	{
		foreach(Image die in ResultDice)
			die.enabled = false;

		CameraParticle.SetActive(false);
	}

	public void ShowGuide(bool b)
	{
		
	}

	public void SetTotalBet(int totalBet)
	{
		TextTotalBet.text = totalBet.ToString();
	}

	public void SetBalance(float f)
	{
	    TextBalance.text = "$ " + f.ToString("f2");
	}

	public void SetWinAmount(float f)
	{
		// Casting to int truncates, so 12.9 is shown as "$ 12".
		TextWinAmount.text = "$ " + ((int)f).ToString();
	}

	public void ChangeChip(int i)
	{
		// Slides the holder left by (i + 0.5) slot widths. With a width of 500 and 5 bet values,
		// index 2 gives -100 * 2.5 = -250.
		iTween.MoveTo(ChipHolder.gameObject, iTween.Hash("islocal", true, "x", -ChipHolder.rect.width / SicboController.Instance.BetValue.Length * (i + 0.5),  
			"time", 0.1f, "easetype", "linear"));
	}

	public void AnimateWinBalance(float b, float wa)
	{
		// Both tweens wait 1 second and then run for 1 second, so the balance rises by wa while
		// the win amount counts down to zero.
		iTween.ValueTo(gameObject, iTween.Hash("delay", 1, "from", b, "to", b + wa,  
			"time", 1, "easetype", "linear", "onupdate", "SetBalance"));

		iTween.ValueTo(gameObject, iTween.Hash("delay", 1, "from", wa, "to", 0,  
			"time", 1, "easetype", "linear", "onupdate", "SetWinAmount"));
	}

	public void AnimateWin(float b, int wa)
	{
		winAmount = wa;
		balance = b;

		// Starting at zero scale and a fixed offset resets the label after the previous win moved
		// and shrank it.
		TextBigWin.transform.localScale = Vector3.zero;
		TextBigWin.rectTransform.anchoredPosition = new Vector2(0, 45);
		TextBigWin.gameObject.SetActive(true);
		iTween.ScaleTo(TextBigWin.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
	
		// Counts from 0 to wa through UpdateTextBigWin, then calls TextBigWinMove when the count
		// ends.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", wa, "time", 1, "easetype", "linear", "onupdate", "UpdateTextBigWin", "oncomplete", "TextBigWinMove"));
	}

	void TextBigWinMove()
	{
		// The tween runs on TextBigWin, so oncompletetarget sends UpdateWinAmount to this object
		// instead.
		iTween.MoveTo(TextBigWin.gameObject, iTween.Hash("position", TextWinAmount.transform.position, "delay", 1, "time", 0.75f,
			"easetype", iTween.EaseType.easeInBack, "oncomplete", "UpdateWinAmount", "oncompletetarget", gameObject));

		iTween.ScaleTo(TextBigWin.gameObject, iTween.Hash("x", 0.1f, "y", 0.1f, "z", 0.1f, "delay", 1, "time", 0.75f, "easetype", "linear"));
	}

	void UpdateTextBigWin(float f)
	{
		TextBigWin.text = ((int)f).ToString();
	}

	/// <summary>
	/// Uses the winAmount and balance stored by AnimateWin, so it must follow that call.
	/// </summary>
	void UpdateWinAmount()
	{
		TextBigWin.gameObject.SetActive(false);
		SetWinAmount(winAmount);
		AnimateWinBalance(balance, winAmount);
	}

	public void StartShakeDice(int[] r)
	{
		// The result is kept so RevealResult can set the dice faces at the end of the coroutine
		// chain.
		result = r;
        CameraParticle.transform.position = CameraInit;
        CameraParticle.transform.rotation = Quaternion.identity;
		CameraParticle.SetActive(true);
		StartCoroutine("ShakeDiceFlow");

	}

	IEnumerator ShakeDiceFlow()
	{
		yield return new WaitForSeconds(1);
		Shaker.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		// RepeatShake returns the number of seconds to wait for its delayed shakes.
		yield return new WaitForSeconds(Shaker.GetComponent<SicboShakeController>().RepeatShake());
		
		// Has no retry limit. Each stacked pass costs 0.5 seconds for the check plus 2 seconds
		// after a reshake, and the loop ends only when the checker reports no stack.
		while(true)
		{
			Shaker.GetComponent<SicboShakeController>().StartStackCheck();
			yield return new WaitForSeconds(0.5f);	//give sometime for checking to complete
			if(Shaker.GetComponent<SicboShakeController>().CheckIfStack())
			{
				Shaker.GetComponent<SicboShakeController>().StackShake();
				yield return new WaitForSeconds(2);	//give sometime for dice to moving
			}
			else
			{
				break;
			}
		}
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(RevealResult());
	}

	public IEnumerator RevealResult()
	{
		// Sets the dice kinematic and rotates them to the result before the camera shows them.
		Shaker.GetComponent<SicboShakeController>().Cheat(result);
		yield return new WaitForSeconds(1);
		CameraParticle.SetActive(true);
		HolderCap.enabled = false;
		RevealDice();

		yield return new WaitForSeconds(1);
		SicboAudioController.Instance.StartCoroutine(SicboAudioController.Instance.VoiceResult(result));

		yield return new WaitForSeconds(3);
		Shaker.SetActive(false);
		AssignRedDice(result);
		SicboController.Instance.CheckResult();
	}

	public void AssignRedDice(int[] dice)
	{
		for(int i = 0; i < ResultDice.Length; i++)
		{
			ResultDice[i].enabled = true;
			// Uses the same 1-based face mapping as the history dice. dice must have at least
			// as many entries as ResultDice.
			ResultDice[i].sprite = SicboAssetManager.Instance.RedDie[dice[i] - 1];
		}
	}

	public void RevealDice()
	{
		HolderCap.enabled = false;
		// UpdateCamLookAt runs on every tween step, so the camera stays aimed at the world origin
		// while it moves.
		iTween.MoveTo(CameraParticle, iTween.Hash("position", CameraReveal, "time", 0.5f, "easetype", "linear",
			"onupdate", "UpdateCamLookAt", "onupdatetarget", gameObject));

	}

	void UpdateCamLookAt()
	{
		CameraParticle.transform.LookAt(Vector3.zero);
	}
}
