/*
 * Represents a spin wheel icon whose sprites come from the main controller by index; it can be
 * masked, pulsed as the result, and reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuKongSpinIcon : MonoBehaviour {
	public bool IsPBT;
	public int Icon;	//index of the icons array
	public int ColorType;	//index of the background sprite array

	public Image RefIcon;
	public Image RefBackground;
	public Image RefMask;

	// Use this for initialization
	void Start () {
		if (!IsPBT)
			RefIcon.sprite = WukongMainController.Instance.Icons[Icon];
		else 
			RefIcon.sprite = WukongMainController.Instance.PBTIcons[Icon];
		if (RefBackground != null)
			RefBackground.sprite = WukongMainController.Instance.CircleBackground[ColorType];
	}

	public void HideMask (bool hide) {
		RefMask.gameObject.SetActive(!hide);
		// Passing false shows the mask, scales the icon to 1.2 and halves the brightness of the
		// icon and background, while true restores scale 1 and full brightness.
		float scale = hide ? 1 : 1.2f;
		gameObject.transform.localScale = new Vector3(scale, scale, scale);

		float color = hide ? 1 : 0.5f;
		RefIcon.color = RefBackground.color = new Color(color, color, color, 1);;
	}

	public void ChangePBTIcon (int i) {
		RefIcon.sprite = WukongMainController.Instance.PBTIcons[i];
	}

	public void IsResult (int i) {
		// Plain icons get the mask and a looping ping-pong scale tween that Reset stops, while PBT
		// icons only switch to sprite i.
		if (!IsPBT) {
			HideMask(false);
			iTween.ScaleTo(gameObject, iTween.Hash ("x", 1.2f, "y", 1.2f, "time", 1, "easetype", "linear", "looptype", "pingpong"));
		} else {
			ChangePBTIcon(i);
		}
	}

	public void Reset () {
		iTween.Stop(gameObject);
		transform.localScale = new Vector3(1, 1, 1);
	}

}
