/*
 * Sets the linked particle system's emission rate to BurstAmount.
 */
using UnityEngine;

public class Slot3KDParticle : MonoBehaviour {
	public int BurstAmount;
	public ParticleSystem PSystem;
	public void ParticleBurst () {
		PSystem.emissionRate = BurstAmount;
	}
}
