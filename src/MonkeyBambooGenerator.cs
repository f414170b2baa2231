using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One monkey's bamboo pole (the root of a StickPrefab copy). Reset grows the pole from its base
/// to above the finish line out of SegmentPrefab pieces and sets its brick, a trigger at a random
/// height of the climb. The climbing monkey breaks the brick (BrickHit); the monkey the server
/// names as the eagle's victim meets the troll cloud there instead (TrollCloud) and falls.
/// </summary>
public class MonkeyBambooGenerator : MonoBehaviour {

	public GameObject SegmentPrefab;
	public float SegmentHeight = 1;
	public GameObject Brick;
	public GameObject Cloud;
	// Part of the climb, from the start line, at which the brick can sit.
	public float BrickMinRatio = 0.3f;
	public float BrickMaxRatio = 0.7f;

	private List<GameObject> segments;

	/// <summary>
	/// Called after the pole is placed at its lane's base for a new race.
	/// </summary>
	public void Reset() {
		// Unity also sends Reset when the component is added in the editor; there is no race then.
		if (MonkeyMain.Instance() == null) {
			return;
		}

		// Made on first use, so each copy of the prefab builds its own pole.
		if (segments == null) {
			segments = new List<GameObject>();
		}

		int startPoint = MonkeyMain.Instance().StartPoint;
		int distance = MonkeyMain.Instance().Distance;

		// The pole reaches one screen above the finish line, so it never ends in view.
		float top = startPoint + distance + Tools.GetCameraHeight();
		int needed = (int)System.Math.Ceiling((top - transform.position.y) / SegmentHeight) + 1;
		for (int i = segments.Count; i < needed; i++) {
			GameObject segment = Instantiate(SegmentPrefab);
			segment.transform.SetParent(transform);
			segment.transform.localScale = new Vector3(1, 1, 1);
			segment.name = "Bamboo " + i;
			segments.Add(segment);
		}
		for (int i = 0; i < segments.Count; i++) {
			segments[i].transform.localPosition = new Vector3(0, i * SegmentHeight, 0);
			segments[i].SetActive(i < needed);
		}

		float brickY = startPoint + distance * Random.Range(BrickMinRatio, BrickMaxRatio);
		Brick.transform.position = new Vector3(transform.position.x, brickY, transform.position.z);
		Brick.SetActive(true);

		Cloud.transform.position = Brick.transform.position;
		Cloud.SetActive(false);
	}

	/// <summary>
	/// The monkey reached the brick: it breaks and stops blocking the pole.
	/// </summary>
	public void BrickHit() {
		Brick.SetActive(false);
		AudioSource sound = GetComponent<AudioSource>();
		if (sound != null) {
			sound.Play();
		}
	}

	/// <summary>
	/// The eagle's victim: the troll cloud appears where the brick was.
	/// </summary>
	public void TrollCloud() {
		Cloud.transform.position = Brick.transform.position;
		Cloud.SetActive(true);
	}
}
