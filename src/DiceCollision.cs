/*
 * Plays a random dice collision sound on each physics contact, but only while betting is closed.
 */
using UnityEngine;

public class DiceCollision : MonoBehaviour {

	void OnCollisionEnter(Collision c)
    {
        if (!SicboController.Instance.GetCanBet())
        {
            SicboAudioController.Instance.PlayDiceCollision();
        }
    }
}
