using UnityEngine;

public class LineNumbering : MonoBehaviour {
	public TMPro.TextMeshProUGUI Number;
    /// <summary>
    /// Use this for initialization.
    /// </summary>
	void Start()
    {
        // Shows this object's own name as its number.
        Number.text = this.gameObject.name;
	}
}
