/*
 * Holds the label and the cell grid of one payline legend entry.
 */
using UnityEngine;

public class GuidePayLineDisplay : MonoBehaviour {
	public UnityEngine.UI.Text TextLine;
	public GameObject Grid;
}
