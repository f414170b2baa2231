/*
 * Fades the white Image's alpha back and forth between minAlpha and maxAlpha, one leg at a time.
 * It starts from the Image's own alpha and turns at each bound.
 */
using UnityEngine;

public class AlphaPingPongEffect : MonoBehaviour {

	public float minAlpha = 0.2f;
	public float maxAlpha = 0.6f;

	bool tweenToMin;
	float tweenTimer;
	float alpha;

	UnityEngine.UI.Image img;

	void Start () {
		img = GetComponent<UnityEngine.UI.Image> ();
		alpha = img.color.a;
	}

	void Update () {

		if (tweenToMin) {

			// Lerp takes elapsed seconds as its factor, so each leg lasts one second whatever its
			// length. With alpha 0.6 and minAlpha 0.2, half a second in gives 0.4.
			tweenTimer += Time.deltaTime;
			Color newColor = new Color(1.0f,1.0f,1.0f, Mathf.Lerp(alpha , minAlpha, tweenTimer));
			img.color = newColor;

			if (img.color.a <= minAlpha) {
				tweenToMin = false;
				alpha = img.color.a;
				tweenTimer = 0f;
			}
		}

		if (!tweenToMin) {

			tweenTimer +=  Time.deltaTime;
			Color newColor = new Color(1.0f,1.0f,1.0f, Mathf.Lerp(alpha , maxAlpha, tweenTimer));
			img.color = newColor;
			
			if (img.color.a >= maxAlpha) {
				tweenToMin = true;
				alpha = img.color.a;
				tweenTimer = 0f;
			}
		}
	}
}
