/*
 * Runs the same wrapping icon strip as the other child-icon reel, but takes its spin speed from
 * SlotMachineStoneAgeController. AssignResult paints the result and starts motion; StopReelSpin
 * switches wrapped icons from random images to the result in order, and when that list is used up
 * Update halts the strip and ArrangeIcon lines the icons up and punches the holder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class SlotMachineStoneReelController : MonoBehaviour {

	[HideInInspector]
	public GameObject[] ReelIconRef;
	public GameObject IconHolder;

	private int max;
	private int min;

	private enum RollPhase {
		StopRoll = 0,
		StartRoll = 1,
		MidRoll = 2,
	    StoppingRoll = 3,
	    EndRoll = 4
	}

	private RollPhase currentPhase;
	
	// Use this for initialization
	void Start () {

		ReelIconRef = new GameObject[IconHolder.transform.childCount];

		for(int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i] = IconHolder.transform.GetChild(i).gameObject;
		}

		// Bounds sit 0.6 strip lengths either side of zero: 4 icons 100 high give min = -240, max
		// = 240 and len = 400.
		min = (int)((-ReelIconRef.Length * .6f) * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height);
		max = min * -1;

		len = ReelIconRef.Length * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;

	}

	public void StopAnimation() {
		for(int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i].GetComponent<SlotMachineReelIconController>().StopAnimation();
		}
	}

	int len;
	bool spin = false;
	float previousValue;
	GameObject g;

	float currentSpeed = 0f;

	bool stoppingRoll = false;
	bool touchUp = false;

	bool stopUpdate = false;

	[HideInInspector]
    public List<int> result;
    private int index;

    bool showResult = false;

    int indexResult;

    public void StopReelSpin() {
    	showResult = true;
    	for(int i = 0; i < result.Count; i++) {
		}
    }

    public void AssignResult(int reelIndex, List<int> icons) {
        index = reelIndex;
        result = icons;
        for(int j = 0; j < result.Count; j++) {
        	// Writes from index 1, the second-lowest icon once the array has been sorted; icons
        	// must outnumber the result entries.
        	ReelIconRef[j + 1].GetComponent<SlotMachineReelIconController>().AssignImage(result[j]);
		}
		showResult = false;
		indexResult = 0;
        currentSpeed = SlotMachineStoneAgeController.instance.MaxReelSpinSpeed;
    }


	// Update is called once per frame
	void Update () {

		// Zero speed means the reel is at rest.
		if(currentSpeed == 0) return;

		float deltaTime = Time.deltaTime;
		for(int i = 0; i < ReelIconRef.Length; i++) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += Vector2.up * currentSpeed * deltaTime;
			if(ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y > max) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition -= Vector2.up * len;			
			} else if(ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y < min) {
				ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += Vector2.up * len;
				// Until StopReelSpin, each wrapped icon gets a random symbol through -1.
				if(showResult) {
					if(indexResult < result.Count) {
						ReelIconRef[i].GetComponent<SlotMachineReelIconController>().AssignImage(result[indexResult]);
						indexResult ++;
					} else {
						currentSpeed = 0;
						ArrangeIcon(true);
					}
				} else {
					ReelIconRef[i].GetComponent<SlotMachineReelIconController>().AssignImage(-1);
				}
			}
		}
	}

	void ArrangeIcon(bool bounce) {
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);

		// The array stays sorted bottom-up afterwards, which AssignResult's indexing relies on;
		// icon i lands at (i - 2) heights.
		ReelIconRef = ReelIconRef.OrderBy( icon => icon.GetComponent<RectTransform>().anchoredPosition.y ).ToArray();

		int iconHeight = (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;

		for(int i = ReelIconRef.Length - 1; i >= 0 ; i --) {
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-2 + i) * iconHeight);
		}


        if(bounce) {
        	iTween.PunchPosition(IconHolder, iTween.Hash("y", -.5f, "time", .3f, "easetype", "linear"));
        }
	}
}
