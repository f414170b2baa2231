/*
 * Drives one ring item: it keeps the ellipse and slot set by SetValues, eases toward its target
 * when ContentRotation calls Lerping, and reacts to named trigger colliders. Entering
 * "FrontCollider" plays the selection clip, selects this item's game, whitens its active sprites
 * and shows the highlight and "Platform"; leaving greys them, empties the fill and hides both.
 * "SpriteCollider" fades the sprites out in quarter steps every 0.1 seconds on entry and back in
 * on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentScript : MonoBehaviour 
{
	public int gameID;
	public GameObject highlightedSprite;
	private float radiusX;
	private float radiusZ;
	private Vector3 center;
	private Camera cam;
	private float angleDeg;
	private int numSibling;
	/// <summary>
	/// Target angle in degrees before diff is added; the rotation script shifts it one slot per
	/// step and Lerping wraps it to 0 at ±360.
	/// </summary>
	[HideInInspector] public float lerpAngle;
	[HideInInspector] public float diff;
	private float transformSpeed = 5.0f;
	private ContentRotation contentRotScript;

	// Use this for initialization
	void Start () 
	{
		contentRotScript = FindObjectOfType<ContentRotation>();
	} // end Start
	
	// Update is called once per frame
	void Update () 
	{
		if (highlightedSprite != null)
		{
			HighlightEffect();
		} // end if
	} // end update

	public void SetValues(Vector3 centerPoint, float radX, float radZ, int siblingCount, float startAngle, float diffAngle, float speed)
	{
		radiusX = radX;
		radiusZ = radZ;
		center = centerPoint;
		numSibling = siblingCount;
		diff = diffAngle;
		lerpAngle = startAngle;
		angleDeg = 360.0f / numSibling;
		transformSpeed = speed;
	} // end SetValues

	public void Lerping()
	{
		Vector3 lerpPos = center;
		lerpPos.x = center.x + radiusX * Mathf.Sin((lerpAngle + diff) * Mathf.Deg2Rad);
		lerpPos.z = center.z + radiusZ * Mathf.Cos((lerpAngle + diff) * Mathf.Deg2Rad);

		// Each call covers transformSpeed times the frame time of the remaining distance, about 8
		// percent at speed 5 and 60 frames per second, so the approach slows as it nears.
		transform.position = Vector3.Lerp(transform.position, lerpPos, transformSpeed * Time.deltaTime);
		// Sine and cosine repeat every 360 degrees, so wrapping leaves the target unchanged: 270 +
		// 90 = 360 becomes 0.
		if (lerpAngle >= 360 || lerpAngle <= -360)
		{
			lerpAngle = 0;
		} // end if
		// Whichever item comes within 0.05 units clears the shared flag, and from the next frame
		// Update stops calling Lerping on every item.
		if (Vector3.Distance(transform.position, lerpPos) < 0.05f)
		{
			contentRotScript.lerp = false;
		} // end if
	} // end Lerping

	private void HighlightEffect()
	{
		if (highlightedSprite.activeInHierarchy)
		{
			// Adds twice the frame time per call, so at one call a frame a full fill takes half a
			// second.
			highlightedSprite.GetComponent<Image>().fillAmount += 2.0f * Time.deltaTime;
		} // end if
	} // end highlightEffect

	private void OnTriggerEnter(Collider other)
	{
		if (other.name == "FrontCollider")
		{
			contentRotScript.audioSource.PlayOneShot(contentRotScript.selectedClip);
			contentRotScript.gameSelect.SelectGame(gameID);
			contentRotScript.gameSelect.Selected(true);
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).gameObject.activeInHierarchy)
				{
					transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = Color.white;
				} // end if

				highlightedSprite.SetActive(true);
				transform.FindChild("Platform").gameObject.SetActive(true);
			} // end for
		} // end if
		if (other.name == "SpriteCollider")
		{
			CancelInvoke("IncreaseAlpha");
			InvokeRepeating("ReduceAlpha", 0, 0.1f);
		} // end if
	} // end OnTriggerEnter

	private void OnTriggerStay(Collider other)
	{
		if (other.name == "FrontCollider")
		{
			Debug.Log("stayinh");
			// Runs on every physics step inside the front collider and adds one fill step per
			// child each time.
			for (int i = 0; i < transform.childCount; i++)
			{
				HighlightEffect();
			} // end for
		} // end if

	} // end OnTriggerStay


	private void OnTriggerExit(Collider other)
	{
		if (other.name == "FrontCollider")
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).gameObject.activeInHierarchy)
				{
					transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = Color.grey;
				} // end if

				highlightedSprite.GetComponent<Image>().fillAmount = 0.0f;
				highlightedSprite.SetActive(false);
				transform.FindChild("Platform").gameObject.SetActive(false);
			} // end for
		} // end if

		if (other.name == "SpriteCollider")
		{
			CancelInvoke("ReduceAlpha");
			InvokeRepeating("IncreaseAlpha", 0, 0.1f);
		} // end if
	} // end OnTriggerExit

	IEnumerator StopInvoke(string functionName, float timer)
	{
		yield return new WaitForSeconds(timer);
		CancelInvoke(functionName);
	} // end StopInvoke
	void ReduceAlpha()
	{
		// The colour, alpha included, comes from the first active SpriteRenderer on this object or
		// below and is written to each active child's renderer; from alpha 1, four calls (0.75,
		// 0.5, 0.25, 0) reach the stop.
		Color changeColor = transform.GetComponentInChildren<SpriteRenderer>().color;
		changeColor.a -= 0.25f;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeInHierarchy)
			{
				transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = changeColor;
			} // end if
		} // end for
		if (changeColor.a <= 0.0f)
		{
			CancelInvoke("ReduceAlpha");
		} // end if
	} // end ReduceAlpha

	void IncreaseAlpha()
	{
		Color changeColor = transform.GetComponentInChildren<SpriteRenderer>().color;
		changeColor.a += 0.25f;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeInHierarchy)
			{
				transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = changeColor;
			} // end if
		} // end for
		if (changeColor.a >= 1.0f)
		{
			CancelInvoke("IncreaseAlpha");
		} // end if
	} // end IncreaseAlpha
} // end class
