using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales the font with screen width relative to the width at Start, e.g. size 20 at 800 wide
/// becomes 30 at 1200.
/// </summary>
public class fontFollowResolution : MonoBehaviour {
	public Text text;
	public float screenW;
	public float screenH;
	public int size;
	// Use this for initialization
	void Start () {
		text = GetComponent<Text>();
		screenH = Screen.height;
		screenW = Screen.width;
		size = text.fontSize;
	}
	
	// Update is called once per frame
	void Update () {
		// Height is recorded but only width drives the scale.
		text.fontSize = Mathf.RoundToInt(size * Screen.width / screenW);
	}
}
