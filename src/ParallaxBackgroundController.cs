/*
 * Lays background sprites edge to edge and scrolls them sideways, moving each piece to the back of
 * the row once it passes a threshold so the row loops.
 */
using UnityEngine;

public class ParallaxBackgroundController : MonoBehaviour {
	public BackgroundProperties[] Background;
	public float Speed;
	private float totalLength;
	private float interChange;

	// Use this for initialization
	void Start () {
		float scale = 1;
		if (Background.Length > 0) {
			scale = Tools.GetCameraHeight () / Background[0].BackgroundWidth.x;;

			int count = Background.Length;
			float halfWidth = Tools.GetCameraWidth() * 0.5f;
			interChange = halfWidth + Background[0].BackgroundWidth.x * scale;
			for (int i=0; i<count; ++i) {
				Background[i].gameObject.transform.localScale = new Vector3(scale, scale, scale);
				Background[i].BackgroundWidth = new Vector2(
					Background[i].BackgroundWidth.x * scale,
					Background[i].BackgroundWidth.y);
				// Each piece sits one scaled width left of the previous one: halfWidth 5 and
				// widths of 10 give positions 5, -5 and -15, a totalLength of 30 and an
				// interChange of 15.
				Background[i].transform.position = new Vector3(
					i == 0 ? halfWidth : Background[i-1].transform.position.x - Background[i-1].BackgroundWidth.x,
					0, Background[i].transform.position.z);
				totalLength += Background[i].BackgroundWidth.x;
			}
		}
	}
	
	void LateUpdate () {
		int count = Background.Length;
		float shift = Speed * Time.deltaTime;

		for (int i=0; i<count; ++i) {
			Background[i].transform.position += new Vector3(shift, 0, 0);
			// A piece that reaches interChange moves back by totalLength to sit behind the rest,
			// so a piece at 15 jumps to -15.
			if (Background[i].transform.position.x >= interChange) {
				Background[i].transform.position -= new Vector3(totalLength, 0, 0);
			}
		}
	}
}
