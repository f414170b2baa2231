/*
 * Reports whether any collider tagged Dice has stayed in this trigger since the component was last
 * enabled.
 */
using UnityEngine;

public class DiceStackChecker : MonoBehaviour {

    bool stack = false;


    void OnTriggerStay(Collider c)
    {
        if (c.tag == "Dice")
        {
            stack = true;
        }
    }
    void OnEnable()
    {
        
        // Only re-enabling clears the flag; a die leaving the trigger does not.
        stack = false;
    }

	public bool IsStack()
    {
        return stack;
    }
}
