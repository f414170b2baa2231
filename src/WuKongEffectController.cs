/*
 * Drives iTween value tweens that count up the balance label and ease the parallax background's
 * speed, each writing back through a private onupdate method.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuKongEffectController : MonoBehaviour {
	public Text TextBalance;
	public ParallaxBackgroundController BackgroundController;

	public void AnimateBalace (float v) {
		// Parses the current label, so it must hold a number, and the label ends v higher after 3
		// seconds.
		iTween.ValueTo(gameObject, iTween.Hash ("from", float.Parse(TextBalance.text), "to", float.Parse(TextBalance.text) + v, "time", 3, "onupdate", "UpdateBalance"));
	}

	private void UpdateBalance (float v) {
		TextBalance.text = v.ToString("f2");
	}

	/// <summary>
	/// Speed is eased up by amount over one second, added to the current value.
	/// </summary>
	public void BackgroundSpeedUp (float amount) {
		iTween.ValueTo(gameObject, iTween.Hash ("from", BackgroundController.Speed, 
			"to", BackgroundController.Speed + amount, "time", 1, "onupdate", "UpdateBackgroundSpeed"));
	}

	private void UpdateBackgroundSpeed (float v) {
		BackgroundController.Speed = v;
	}
}
