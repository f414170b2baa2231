/*
 * Moves the physical dice. It applies random impulses for shaking, turns the stack checker on and
 * off, and sets fixed face rotations to show a given result.
 */
using UnityEngine;

public class SicboShakeController : MonoBehaviour {
	public int ShakeForce;
	public Rigidbody[] Dice;
	public DiceRotation[] diceNumber;
	public DiceStackChecker Checker;

	void Start()
	{
		Checker.enabled = false;
	}


	public int RepeatShake()
	{
		Checker.enabled = false;
		Shake();
		// The dice are shaken at 0, 0.75 and 1.5 seconds. The returned 3 is the number of seconds
		// a caller should wait.
		Invoke("Shake", 0.75f);
		Invoke("Shake", 1.5f);
		return 3;
	}

	public void StackShake()
	{
		Checker.enabled = false;
		Shake();
	}

	public void Shake()
	{
		foreach(Rigidbody r in Dice)
		{
			r.isKinematic = false;
			// The integer Random.Range excludes its maximum. The sideways force spans -F to 2F-1,
			// and the upward force always falls between F and 2F-1.
			r.AddForce(new Vector3(Random.Range(-ShakeForce, ShakeForce * 2), Random.Range(ShakeForce, ShakeForce * 2), Random.Range(-ShakeForce, ShakeForce * 2)));
		}
	}

    public void Cheat(int[] result)
	{
		int i = 0;
		foreach(Rigidbody r in Dice)
		{
			r.isKinematic = true;
			// result values are 1-based faces; result needs at least as many entries as Dice.
			Vector3 v = diceNumber[result[i] - 1].Rotation;
			// A -1 on a rotation axis keeps the die's current angle on that axis.
			r.transform.localRotation = Quaternion.Euler(new Vector3(v.x == -1? r.transform.localEulerAngles.x: v.x
			                                              	,v.y == -1? r.transform.localEulerAngles.y: v.y
			                                              	,v.z == -1? r.transform.localEulerAngles.z: v.z));
			i++;
		}
	}

	public void StartStackCheck()
	{
		Checker.enabled = true;
	}

	public bool CheckIfStack()
	{
		return Checker.IsStack();
	}



}
