/*
 * Plays win particles and the free-spin overlay, and animates the spin buttons, through private
 * handlers.
 */
using UnityEngine;

public class SlotMachine3KDParticleController : MonoBehaviour
{
	public ParticleSystem[] WinParticle;
	public ParticleSystem[] JackpotParticle;
	public GameObject FreeSpinAnimation;
	public GameObject ButtonAutoSpin;
	public GameObject ButtonNormalSpin;
	public GameObject ButtonFreeSpin;
	
	// Use this for initialization
	void Start ()
	{
		FreeSpinAnimation.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void WinCredit (float credit)
	{
		for (int i = 0; i < WinParticle.Length; i++) {
			// Emission grows with the credit won: a win of 300 gives 20 particles per second.
			WinParticle[i].emissionRate = credit/15;
			WinParticle[i].Play();
		}
	}

	void WinJackpot ()
	{
		for (int i = 0; i < JackpotParticle.Length; i++) {
			JackpotParticle[i].Play();
		}
	}

	void WinFreeSpin ()
	{
		FreeSpinAnimation.SetActive(true);
		// Layer -1 and time 0 restart the clip from its start even if it is already showing.
		FreeSpinAnimation.GetComponent<Animator>().Play("FreeSpin",-1,0);
		// The overlay is hidden 3 seconds later by `StopFreeSpinAnimation`.
		Invoke("StopFreeSpinAnimation",3);
	}

	void StopFreeSpinAnimation ()
	{
		FreeSpinAnimation.SetActive(false);
	}

	void AutoSpinAnimate (bool on)
	{
		if (on) {
			ButtonAutoSpin.GetComponent<Animator>().Play("AutoSpin");
			// Tweens a value from 0 to -360 over 15 seconds in a loop, feeding each step to
			// `AutoSpinBackgroundRotation`. The name "autospin" is what lets the off branch stop
			// it.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "autospin", "from", 0, "to", -360, "time", 15, "easetype", "linear", "looptype", "loop", "onupdate", "AutoSpinBackgroundRotation"));
		} else {
			ButtonAutoSpin.GetComponent<Animator>().Play("Idle");
			iTween.StopByName("autospin");
		}
	}

	void AutoSpinBackgroundRotation (float v)
	{
		// Turns the button's "Background" child about the z axis by the tweened angle.
		ButtonAutoSpin.transform.FindChild("Background").GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, v));
	}

	void AnimateNormalSpinButton ()
	{
		print("Animate normal spin");
		ButtonNormalSpin.GetComponent<Animator>().Play("NormalSpin",-1,0);
	}

	void AnimateFreeSpinButton ()
	{
		print("Animate free normal spin");
		ButtonFreeSpin.GetComponent<Animator>().Play("NormalFreeSpin",-1,0);
	}
}
