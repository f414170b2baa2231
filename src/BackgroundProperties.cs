/*
 * Caches the sprite's world-space bounds size in Awake so that Start methods elsewhere can read
 * it.
 */
using UnityEngine;

public class BackgroundProperties : MonoBehaviour {
	[HideInInspector]
	public Vector2 BackgroundWidth;

	void Awake () {
		BackgroundWidth = new Vector2(GetComponent<SpriteRenderer>().bounds.size.x, GetComponent<SpriteRenderer>().bounds.size.y);
	}
}
