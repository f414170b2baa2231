/*
 * Spins a column of UI slot icons and lands it on the icons in `result`. `AssignResult` stores the
 * result and sets the speed. `Update` moves each icon every frame and wraps it round when it
 * leaves the bounds. After `StopReelSpin`, icons that wrap take the result images in turn, and
 * once all are placed the reel stops and `ArrangeIcon` snaps the icons into rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Slot3KDReelController : MonoBehaviour
{
	[HideInInspector] public GameObject[] ReelIconRef;
	public GameObject IconHolder;

	private int max;
	private int min;
	private RollPhase currentPhase;
	private int len;
	private bool spin;
	private float previousValue;
	private GameObject g;
	private float currentSpeed;
	private bool stoppingRoll;
	private bool touchUp;
	private bool stopUpdate;
	[HideInInspector] public List<int> result;
	private int index;
	private bool showResult;
	private int indexResult;

	void Start ()
	{
		ReelIconRef = new GameObject[IconHolder.transform.childCount];

		for (int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i] = IconHolder.transform.GetChild(i).gameObject;
		}

		// The bounds sit 0.6 reel lengths either side of zero, and `len` is one whole column. With
		// 5 icons 100 tall, `min` is -300, `max` is 300 and `len` is 500, so a wrapped icon keeps
		// its spacing. Every icon is taken to be as tall as the first.
		min = (int)(-ReelIconRef.Length * 0.6f * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height);
		max = min * -1;
		len = ReelIconRef.Length * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;

	}

	public void StopAnimation ()
	{
		for (int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i].GetComponent<SlotMachineReelIconController>().StopAnimation();
		}
	}

	public void StopReelSpin ()
	{
		// From here on, icons that wrap past `min` take result images instead of the placeholder.
		showResult = true;

		for (int i = 0; i < result.Count; i++) {
		}
	}

	public void AssignResult (int reelIndex, List<int> icons)
	{
		index = reelIndex;
		result = icons;

		for (int i2 = 0; i2 < result.Count; i2++) {
			// Result images go on children from index 1, so `result` can hold at most one fewer
			// entry than there are icons.
			ReelIconRef[1 + i2].GetComponent<SlotMachineReelIconController>().AssignImage(result[i2]);
		}

		showResult = false;
		indexResult = 0;
		// A non-zero speed is what lets `Update` start moving the reel.
		currentSpeed = Slot3KDController.instance.MaxReelSpinSpeed;
	}

	private enum RollPhase
	{
		StopRoll,
		StartRoll,
		MidRoll,
		StoppingRoll,
		EndRoll
	}

	void Update ()
	{
		// Zero speed means the reel is idle, either before the first `AssignResult` or after it
		// stops.
		if (currentSpeed == 0) {
			return;
		}

		float deltaTime = Time.deltaTime;

		for (int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += new Vector2 (0, currentSpeed * deltaTime);

			if (ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y > max) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition -= new Vector2 (0, len);
			} else if (ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y < min) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += new Vector2 (0, len);
				if (showResult) {
					if (indexResult < result.Count) {
						ReelIconRef[i].GetComponent<SlotMachineReelIconController>().AssignImage(result[indexResult]);
						indexResult++;
					} else {
						// The icon that wraps after the last result image has been placed stops
						// the reel.
						currentSpeed = 0;
						ArrangeIcon(true);
					}
				} else {
					// -1 is passed in place of a result icon while the reel spins freely.
					ReelIconRef[i].GetComponent<SlotMachineReelIconController>().AssignImage(-1);
				}
			}
		}

	}

	void ArrangeIcon (bool bounce)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		// Sorting by height maps index i to row (-2 + i). With height 100, index 0 goes to -200
		// and index 2 to 0. The lowest and highest icons get their pay table switched off.
		ReelIconRef = (from icon in ReelIconRef orderby icon.GetComponent<RectTransform>().anchoredPosition.y ascending
		               select icon).ToArray();
		int iconHeight = (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;

		for (int i = ReelIconRef.Length - 1; i >= 0; i--) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = new Vector2 (0, (-2 + i) * iconHeight);

			if (i == 0 || i == ReelIconRef.Length - 1) {
				ReelIconRef[i].SendMessage("EnablePayTable", false);
			} else {
				ReelIconRef[i].SendMessage("EnablePayTable", true);
			}
		}

		if (bounce)
			iTween.PunchPosition(IconHolder, iTween.Hash("y", -0.5f, "time", 0.3f, "easetype", "linear"));
	}
}
