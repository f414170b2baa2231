/*
 * Plays the visual effects that the slot controller requests by SendMessage: fading the info
 * panel, a coin burst and count-up when a win is shown, the free-spin banner, and a timed count-up
 * of the balance by the total win.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Slot3KDEffectController : MonoBehaviour
{
	public Image GOInfo;
	public GameObject WinAnimation;
	public TextMeshProUGUI TextWin;
	public ParticleSystem ParticleCoins;
	public GameObject FreeSpinAnimation;
	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextTotalWin;

	private float winValue;
    // Use this for initialization
    void Start ()
	{
		// The info panel starts fully transparent until ShowInfo fades it in.
		GOInfo.color = new Color(1,1,1,0);
	}
	
	public void ShowInfo(bool show)
	{
		print(GOInfo.color.a);
		// Fades the panel alpha in or out over 0.5 seconds, always from the far end.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", show? 0 : 1, "to", show ? 1: 0, "time", 0.5f, "easetype",
			"linear", "onupdate", "UpdateShowInfo"));
	}

	void UpdateShowInfo(float v)
	{
		GOInfo.color = new Color(1, 1, 1, v);
	}
    public void ShowWin()
    {
        ShowWinAnimation(600f);
    }

    public void ShowWinAnimation(float winAmount) {
		// Coin emission grows with the win, e.g. 600 gives 42 per second.
		ParticleCoins.emissionRate = (int)(winAmount * 0.07f);
		WinAnimation.SetActive(true);
		WinAnimation.GetComponent<Animator>().Play("3KDWinCredit", -1, 0);
		winValue = winAmount;
		AnimateWinText();
	}

	void AnimateWinText()
	{
		// Counts from 0 to the win over 4 seconds, the same time the slot controller waits.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", winValue, "time", 4, "easetype",
			"linear", "onupdate", "UpdateTextValue"));
	}

	void UpdateTextValue(float v)
	{
        TextWin.text = "$ " + v.ToString("f2");
	}

	public void EndWinAnimation()
	{
		WinAnimation.SetActive(false);
	}

	public void WinFreeSpin()
	{
	
		FreeSpinAnimation.SetActive(true);
		FreeSpinAnimation.GetComponent<Animator>().Play("FreeSpin", -1, 0);
	}

	public void AnimateBalance()
	{
		double balance = double.Parse(TextBalance.text);
		double totalWin = double.Parse(TextTotalWin.text);

		// Longer for larger wins, e.g. a total win of 500 takes 1.5 seconds.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", balance, "to", balance + totalWin, "time", 1.0+ 0.001f * totalWin, "easetype",
			"linear", "onupdate", "AnimatingBalance"));
	}

	public void AnimateBalanceEnd()
	{
		// Stops every iTween on this object, not only the balance count-up.
		iTween.Stop(this.gameObject);
	}

	void AnimatingBalance(float v)
	{
		TextBalance.text = v.ToString("f2");
	}

	void AnimatingTotalWin(double v)
	{
		TextTotalWin.text = v.ToString("f2");
	}
}
