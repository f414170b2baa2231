/*
 * Only holds a public Rotation vector for other code to read; it has no behaviour.
 */
using UnityEngine;

public class DiceRotation : MonoBehaviour {

    public Vector3 Rotation;
}
