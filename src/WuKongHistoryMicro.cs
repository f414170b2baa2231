/*
 * Fills one history entry's images from the main controller's sprite arrays, indexed by numeric
 * string fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class WuKongHistoryMicro : MonoBehaviour {
	public Image Icon;
	public Image PBTIcon;
	public Image Background;
	public Image Background2;
	public Text[] PayRate;

	public void SetProperties (string[] fields) {
		// The fields are the icon index, the colour index and the PBT icon index, and fewer than
		// three fields or non-numeric fields throw.
		Icon.sprite = WukongMainController.Instance.Icons[int.Parse(fields[0])];
		PBTIcon.sprite = WukongMainController.Instance.PBTIcons[int.Parse(fields[2])];
		Background.sprite = WukongMainController.Instance.CircleBackground[int.Parse(fields[1])];
	}

	public void SetWinProperties (string[] fields) {
		Icon.sprite = WukongMainController.Instance.Icons[int.Parse(fields[0])];
		Background.sprite = WukongMainController.Instance.SpinCircleWinBackground[int.Parse(fields[1])];
		Background2.sprite = WukongMainController.Instance.CircleBackground[int.Parse(fields[1])];
		// Here the third field is shown as text in every pay-rate label.
		foreach (Text t in PayRate) {
			t.text = fields[2];
		}
	}
}
