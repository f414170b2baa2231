/*
 * Shows or hides the pay rate panel.
 */
using UnityEngine;

public class SicboGuideController : MonoBehaviour {
	public GameObject PayRate;

	public void ShowPayRate(bool show)
	{
		PayRate.SetActive(show);
	}
}
