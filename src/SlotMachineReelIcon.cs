/*
 * Shows one reel symbol by pointing a RawImage's UV rectangle at a cell of a four-by-four atlas.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineReelIcon : MonoBehaviour {

    private RawImage icon;

    public int TotalIcon = 12;

    // Use this for initialization
    void Start () {
        icon = GetComponent<RawImage>();

        AssignImage(Random.Range(0, TotalIcon));
    }
	
	public void AssignImage(int i) {
        icon.uvRect = new Rect((.25f * (i % 4)), .25f * (i/4), .25f, .25f);
    }
}
