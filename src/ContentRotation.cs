/*
 * Lays the holder's active children out on an ellipse in front of the main camera and turns that
 * ring one slot per horizontal swipe. Start picks the radii from the screen aspect before
 * SpawnGameHolder places each item and gives it its slot angle through ContentScript.SetValues. A
 * swipe shifts every item's lerpAngle by one slot and raises the shared lerp flag; while it is up,
 * Update calls Lerping on each item, and an arriving item clears it. A click released over an item
 * selects its game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentRotation : MonoBehaviour 
{
	public List<GameObject> contentHolder;
	private float angleRad;
	private float angleDeg;
	private float lerpAngle;
	/// <summary>
	/// Grows by five times the frame time on each drag frame and resets on release; a click selects
	/// only while it is under holdTimer, so at the default 1.0 about 0.2 seconds of dragging blocks
	/// selection.
	/// </summary>
	private float fakeTimer;
	private Vector3 center;
	private Camera cam;
	[HideInInspector] public GameSelectionScript gameSelect;
	[HideInInspector] public bool lerp;
	private bool hold;
	public float radiusX = 5.0f;
	public float radiusZ = 5.0f;
	public float lerpSpeed = 5.0f;
	public float holdTimer = 1.0f;
	private bool canDrag;
	private Vector2 firstPressPos;
	private Vector2 secondPressPos;
	private Vector2 currentSwipe;
	private float dragDirection;
	private float diff;

	public AudioSource audioSource;
	public AudioClip selectedClip;

	// Use this for initialization
	void Start () 
	{
		gameSelect = FindObjectOfType<GameSelectionScript>();
		cam = Camera.main;
		CheckScreenRatio();
		SpawnGameHolder();
	}
	
	// Update is called once per frame
	void Update () 
	{
		for (int i = 0; i < contentHolder.Count; i++)
		{
			Vector3 target = contentHolder[i].transform.position;
			target.z = target.z + 1;

			contentHolder[i].transform.LookAt(target);
		} // end for loop

		if (lerp)
		{
			for (int i = 0; i < contentHolder.Count; i++)
			{
				contentHolder[i].GetComponent<ContentScript>().Lerping();
			} // end for loop
		} // end if
	} // end update

	private void CheckScreenRatio()
	{
		// A 16:9 screen (aspect about 1.78) gets the 7-unit ring and a 3:2 screen (1.5) gets 6;
		// both replace the Inspector values.
		if (Camera.main.aspect >= 1.6f)
		{
			radiusX = 7.0f;
			radiusZ = 2.0f;
		}
		else
		{
			print("3:2");
			radiusX = 6.0f;
			radiusZ = 2.0f;
		} // end else
	} // end CheckScreenRatio

	private void SpawnGameHolder()
	{
		transform.position = Camera.main.transform.position + transform.forward * 10.0f;
		transform.position = new Vector3(transform.position.x, -1.5f, transform.position.z);
		transform.LookAt(-Camera.main.transform.position);
		center = transform.position;

		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeSelf)
			{
				contentHolder.Add(transform.GetChild(i).gameObject);
			} // end if
		} // end for loop

		angleDeg = (1.0f/contentHolder.Count) * 2.0f * Mathf.PI * Mathf.Rad2Deg;
		float startAngle = 180.0f;

		for (int i = 0; i < contentHolder.Count; i++)
		{
			float t = i * 1.0f/contentHolder.Count;
			angleRad = t * Mathf.PI * 2;

			Vector3 pos = center;
			// The 180-degree offset puts item 0 at center.z - radiusZ (sin 180 = 0, cos 180 = -1);
			// with 4 items (90-degree slots) item 1 at 270 degrees lands at center.x - radiusX.
			pos.x = center.x + radiusX * Mathf.Sin(angleRad + startAngle * Mathf.Deg2Rad);
			pos.z = center.z + radiusZ * Mathf.Cos(angleRad + startAngle * Mathf.Deg2Rad);
			contentHolder[i].transform.position = pos;
			// The slot angle becomes the item's lerpAngle and the 180 offset its diff, so Lerping
			// aims at this same point until a swipe changes lerpAngle.
			contentHolder[i].GetComponent<ContentScript>().SetValues(center, radiusX, radiusZ, contentHolder.Count, angleRad * Mathf.Rad2Deg, startAngle, lerpSpeed);
		}
	} // end SpawnGameHolder

	public void OnMouseDown()
	{
		Vector3 firstPress = Input.mousePosition;
		firstPress.z = 1.0f;
		firstPressPos = new Vector2(firstPress.x, firstPress.y);
	} // end OnMouseDown

	public void OnMouseDrag()
	{
		fakeTimer += Time.deltaTime * 5;
	} // end OnMouseDrag

	public void OnMouseUp()
	{
		// Swipes ending while the ring still eases are dropped, so targets move at most one slot
		// per settle.
		if (lerp)
		{
			return;
		} // end if

		Vector3 secondPress = Input.mousePosition;
		secondPress.z = 1.0f;
		secondPressPos = new Vector2(secondPress.x, secondPress.y);

            currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
            currentSwipe.Normalize();
            dragDirection = currentSwipe.x;

            // Only a mostly horizontal swipe (normalized x beyond 0.8 in size) moves targets:
            // leftward adds one slot to every item, rightward subtracts one.
            if (dragDirection < -0.8f)
            {
                for (int i = 0; i < contentHolder.Count; i++)
                {
                    contentHolder[i].GetComponent<ContentScript>().lerpAngle += angleDeg;
                } // end for
            }
            if (dragDirection > 0.8f)
            {
                for (int i = 0; i < contentHolder.Count; i++)
                {
                    contentHolder[i].GetComponent<ContentScript>().lerpAngle -= angleDeg;
                } // end for
            }

		// With x between 0.5 and 0.8 in size easing still starts, but with unchanged targets the
		// items only settle where they already aim.
		if (dragDirection > 0.5f || dragDirection < -0.5f)
		{
			lerp = true;
		} // end if

		fakeTimer = 0.0f;
	} // end OnMouseUp

	public void OnMouseUpAsButton()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 10.0f))
		{
			if (hit.collider.gameObject.GetComponent<ContentScript>().isActiveAndEnabled && fakeTimer < holdTimer)
			{
				gameSelect.SelectGame(hit.collider.gameObject.GetComponent<ContentScript>().gameID);
			} // end if
		} // end if

		fakeTimer = 0.0f;
	} // end OnMouseUpAsButton
} // end class
