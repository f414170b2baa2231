/*
 * Spins one reel of UI icons and brings it to rest on a given result. Init stacks MaxIcon icons
 * one height apart; Roll eases rollSpeed up, and FixedUpdate moves every icon by it, recycling any
 * that pass below threshold to the top with a new image. After StopReel, recycled icons take the
 * result images in order until TotalRow are placed; the reel then stops, bounces with an iTween
 * tween, and Swingback snaps icons home, with only the last reel reporting SpinDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SlotMachineReelController : MonoBehaviour {

	private float rollSpeed;
    private List<GameObject> reelIcon;
    private float threshold;

    private float reelIconHeight;
    private bool spin;

    private List<int> result;
    private bool stop;
    private bool resultAssigned;
    private int currentIndex;
    private bool lastReel;

    int offset;

    void Start () {

        if(LoadingController.Instance())
            LoadingController.Instance().HideLoading();

        reelIcon = new List<GameObject>();

        Init();
    }

    void FixedUpdate() {

        if(!spin) return;

        float currentSpeed = rollSpeed * Time.deltaTime;


        for(int i = 0; i < reelIcon.Count; i++) {

            if(reelIcon[i].GetComponent<RectTransform>().anchoredPosition.y < threshold) {
                // After StopReel, the recycled icon whose name contains currentIndex receives
                // result[currentIndex]; every other recycled icon gets a random image.
                if(stop && !resultAssigned && reelIcon[i].name.IndexOf(currentIndex.ToString()) > 0) {
                    reelIcon[i].GetComponent<SlotMachineReelIcon>().AssignImage(result[currentIndex]);
                    currentIndex++;
                    if(currentIndex >= SlotMachineMainController.Instance().TotalRow) {
                        resultAssigned = true;
                    }
                } else {
                    reelIcon[i].GetComponent<SlotMachineReelIcon>().AssignImage(Random.Range(0, SlotMachineMainController.Instance().MaxIcon));
                }

                // Lifts the icon by the whole strip height, e.g. 5 icons of 100 units move it up
                // by 500.
                reelIcon[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, reelIcon[i].GetComponent<RectTransform>().anchoredPosition.y + reelIcon.Count * reelIconHeight);
            }
            
            // Only icon 0 decides the stop: its step is shortened so it lands exactly on top =
            // threshold + reelIconHeight, and spin is cleared so the bounce below starts once.
            if(resultAssigned && i == 0) {
                float top = threshold + reelIconHeight;
                
                if(reelIcon[i].GetComponent<RectTransform>().anchoredPosition.y + currentSpeed <= top) {
                    currentSpeed = top - reelIcon[i].GetComponent<RectTransform>().anchoredPosition.y;
                    spin = false;
                }
            }

            reelIcon[i].GetComponent<RectTransform>().anchoredPosition = reelIcon[i].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, currentSpeed);

        }

        if(!spin) {
            // Tweens the reel's own y from 0 to -reelIconHeight with an overshooting ease;
            // Swingback runs when it completes.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -reelIconHeight, "speed", Mathf.Abs(rollSpeed * .25f), "oncomplete", "Swingback", "onupdate", "UpdatePosition", "easetype", iTween.EaseType.easeOutBack));
        }
    }

    void UpdatePosition(float v) {
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(gameObject.GetComponent<RectTransform>().anchoredPosition.x, v);
    }

    void Swingback() {

        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
        int iconCount = SlotMachineMainController.Instance().MaxIcon;

        for(int i = 0; i < iconCount; i++) {
            reelIcon[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (i - offset) * reelIconHeight);
        }

        if(lastReel) {
            SlotMachineMainController.Instance().SpinDone();
        }
    }

    public void Roll(int delay) {
        rollSpeed = 0;
        resultAssigned = false;
        spin = true;
        stop =  false;
        // Start is delayed by delay * .25 seconds, so delay 2 waits 0.5 s; speed reaches
        // MaxReelSpinSpeed 1 s after that.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", SlotMachineMainController.Instance().MaxReelSpinSpeed, "time", 1, "onupdate", "UpdateSpeed", "easetype", iTween.EaseType.easeOutQuad, "delay", (delay * .25f)));
    }

    public void SetReelResult(List<int> reelResult, int delay) {
        result = reelResult;
        // Uses the same delay scale as Roll, so reels stop in the order they started.
        Invoke("StopReel", (delay * .25f));
    }
    
    public void isLastReel() {
        lastReel = true;
    }

    void StopReel() {
        stop = true;
        currentIndex = 0;
        resultAssigned = false;
    }

    void UpdateSpeed(float v) {
        rollSpeed = v;
    }

    void Init() {
        reelIconHeight = SlotMachineMainController.Instance().ReelIconPrefab.GetComponent<RectTransform>().rect.height;

        int iconCount = SlotMachineMainController.Instance().MaxIcon;

        // Odd and even counts both give half the count rounded down: 5 icons give offset 2, names
        // icon -1 to icon 3, and y from -2h to 2h.
        offset = (int)(iconCount % 2 != 0 ? (iconCount-1) * .5f : iconCount*.5f);

        for(int i = 0; i < iconCount; i++) {
            GameObject icon = Instantiate(SlotMachineMainController.Instance().ReelIconPrefab);
            icon.name = "icon " + (i - offset + 1);
            icon.transform.SetParent(gameObject.transform);
            icon.transform.localScale = new Vector3(1, 1, 1);
            icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (i - offset) * reelIconHeight);
            reelIcon.Add(icon);
        }

        threshold = -offset * reelIconHeight;
        spin = false;
    }
}
