/*
 * Shows and animates one reel symbol from a sprite sheet whose columns are animation frames and
 * whose rows are symbols. AssignImage picks the row, PlayAnimation steps the column through a
 * repeating Animate call at FPS, and StopAnimation cancels it and returns to the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineReelIconController : MonoBehaviour {
    public RawImage BackgroundASP;
    public RawImage MainSprite;

    public float FPS;
    public int TotalFrame;

    private RawImage icon;
    private bool animating;
    private int currentFrame;

    public int TotalIcon = 12;

    // Use this for initialization
    void Start () {
        if(MainSprite!=null) {
            AssignImage(-1);
        }

        if(MainSprite==null) {
            print(name + " MainSprite is not assigned!");
        }

        if(BackgroundASP!=null) {
            BackgroundASP.enabled=false;
        }
    }
    
    public void AssignImage(int i) {
        // Row y is (TotalIcon - i) / (TotalIcon + 1): with 12 icons, i = 0 gives 12/13 and i = 11
        // gives 1/13; -1 gives a random row from 1/13 to 12/13.
        MainSprite.uvRect = new Rect(0, 1f / (TotalIcon + 1) * (TotalIcon - (i !=-1 ? i + 1 : TotalIcon - Random.Range(0, TotalIcon) )+1), 1f / TotalFrame, 1f / (TotalIcon + 1));
    }

    public void PlayAnimation() {
        StopAnimation();

        if(BackgroundASP!=null) {
            BackgroundASP.enabled = true;
        }

        currentFrame = 0;
        
        if(IsInvoking("Animate"))
            CancelInvoke("Animate");

        currentFrame = 0;
        InvokeRepeating("Animate", 1/FPS, 1 / FPS);
    }
    
    public void StopAnimation() {
        CancelInvoke("Animate");
        if(BackgroundASP!=null) {
            BackgroundASP.enabled = false;
        }

        MainSprite.uvRect = new Rect(0, MainSprite.uvRect.y, 1f / TotalFrame, 1f / (TotalIcon+1));
    }

    void Animate() {

        // Frames loop, so frame 0 follows frame TotalFrame - 1.
        if(currentFrame >= TotalFrame) {
            currentFrame = 0;
        }
        
        if(BackgroundASP!=null) {
            BackgroundASP.uvRect = new Rect((float)currentFrame / TotalFrame, BackgroundASP.uvRect.y, BackgroundASP.uvRect.width, BackgroundASP.uvRect.height);
        }

        MainSprite.uvRect = new Rect((float)currentFrame / TotalFrame, MainSprite.uvRect.y, MainSprite.uvRect.width, MainSprite.uvRect.height);
        currentFrame++;
    }
}
