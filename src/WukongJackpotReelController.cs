/*
 * Spins a jackpot reel by moving its child icons and wrapping them past fixed limits, giving icons
 * random sprites as they wrap. After StopReelSpin, the wrap logic places the result on the second
 * icon, then tweens the reel so that icon lands at zero and re-sorts the children.
 */
using UnityEngine;
using System.Linq;

public class WukongJackpotReelController : MonoBehaviour {
	[HideInInspector]
	public GameObject[] ReelIconRef;
	public int InitSpeed;

	private int max, min, len;
	private bool spin;
	private float previousValue;
	private GameObject g;
	private float currentSpeed;
	private bool stoppingRoll;
	private bool touchUp;
	private bool stopUpdate;
	private int index;

	private bool showResult;
	private int indexResult;

	[HideInInspector]
	public int result = -1;

	void Start () {
		ReelIconRef = new GameObject[gameObject.transform.childCount];
		for (int i=0; i<ReelIconRef.Length; ++i) {
			ReelIconRef[i] = gameObject.transform.GetChild(i).gameObject;
		}
		print(ReelIconRef.Length);
		print(ReelIconRef[0].name);
		// The limits sit 1.1 heights above and below zero, so a height of 100 and four icons give
		// min -110, max 110 and len 400.
		min = -(int)(ReelIconRef[0].GetComponent<RectTransform>().rect.height * 1.1f);
		max = min * (-1);
		len = ReelIconRef.Length * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;
		print (min + "  " + max + "  " + len);
		ArrangeIcon(false);
	}

	public void StopReelSpin () {
		showResult = true;
	}

	public void AssignResult (int newResult, float spinTime) {
		// Before the new result is stored, icon 1 shows the previous result, or sprite 0 on the
		// first spin.
		ReelIconRef[1].GetComponent<WukongJackpotIcon>().AssignIcon(result == -1 ? 0 : result);
		result = newResult;
		showResult = false;
		currentSpeed = InitSpeed;
		Invoke("StopReelSpin", spinTime);
	}

	void FixedUpdate () {
		if (currentSpeed == 0)	return;

		float dt = Time.deltaTime;
		for (int i=0; i<ReelIconRef.Length; ++i) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += new Vector2 (0, currentSpeed * dt);
			// Icons wrap by the full strip length, and only downward wraps run the result logic,
			// so a result lands only while currentSpeed is negative.
			if (ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y > max) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition - new Vector2(0, len);
			} else if (ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y < min) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, len);
				if (showResult) {
					if (i == 1) {
						ReelIconRef[i].GetComponent<WukongJackpotIcon>().AssignIcon(result);
					} else if (i == 2 && ReelIconRef[1].GetComponent<UnityEngine.UI.Image>().sprite == ReelIconRef[1].GetComponent<WukongJackpotIcon>().Icon[result]) {
						iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", -ReelIconRef[1].GetComponent<RectTransform>().anchoredPosition.y, "speed", Mathf.Abs(currentSpeed), "easetype", "linear", "oncomplete", "Done"));
						currentSpeed = 0;
					}
				} else {
					ReelIconRef[i].GetComponent<WukongJackpotIcon>().AssignIcon(-1);
				}
			}
		}
	}

	void Done () {
		ArrangeIcon(true);
	}

	void ArrangeIcon (bool resetReel) {
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		// Sorting by y re-indexes the array from bottom to top, so index 1 is the icon placed at
		// 0; a height of 100 gives positions -100, 0, 100 and 200.
		ReelIconRef = ReelIconRef.OrderBy(icon => icon.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
		int height = (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;
		for (int i = ReelIconRef.Length - 1; i >= 0; --i) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (i-1) * height);
		}
		if (resetReel) {
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
		}
	}
}
