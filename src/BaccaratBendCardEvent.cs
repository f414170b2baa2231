/*
 * Forwards mouse press and release on this object's collider to BendScript.SetMouseDown.
 */
using UnityEngine;

public class BaccaratBendCardEvent : MonoBehaviour
{
    public BendScript Bend;
   
	void OnMouseDown()
    {
        Bend.SetMouseDown(true);
    }

    void OnMouseUp()
    {
        Bend.SetMouseDown(false);
    }
}
