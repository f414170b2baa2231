using UnityEngine;
using UnityEngine.UI;

public class WukongJackpotIcon : MonoBehaviour {
	public Sprite[] Icon;

	public void AssignIcon (int i) {
		// A value of -1 picks a random sprite from the whole array, and any other value indexes it
		// directly.
		GetComponent<Image>().sprite = Icon[i == -1 ? Random.Range(0,Icon.Length) : i];
	}
}
