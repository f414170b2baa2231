/*
 * Turns drags on this collider into horizontal ContentSwipe movement: drags up to MaxDrag only
 * accumulate, larger ones pass per-frame deltas, and release sends a fling force.
 */
using UnityEngine;

public class SwipeDetector : MonoBehaviour
{
	public ContentSwipe p;
	public float MaxDrag;

	
	private float timer;
	private float position_x;
	private float force;
	private bool drag;
	private float current_drag;

	void OnMouseUp()
	{
		float distance = Input.mousePosition.x-position_x;
		float elapsed = Time.realtimeSinceStartup - timer;
		
		// A hold of over one second since the last drag frame releases with zero force.
		if (elapsed>1)elapsed=0;
		
		p.SwipeForce(distance*elapsed);
	}
	
	void OnMouseDrag()
	{
		if(Mathf.Abs(current_drag) > MaxDrag)
		{
			p.MouseDrag(Input.mousePosition.x-position_x);
		}
		else
		{
			current_drag += Input.mousePosition.x-position_x;
		}
		
		timer=Time.realtimeSinceStartup;
		
		position_x=Input.mousePosition.x;
	}
	
	void OnMouseDown()
	{
		current_drag=0;
		position_x=Input.mousePosition.x;
	}
}
