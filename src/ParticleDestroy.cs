/*
 * Destroys its own GameObject shortly after the root particle system stops being alive.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour {

	public ParticleSystem	RootParticleSystem;
	public float DestroyDelay = 0.1f;
		
	void LateUpdate( ) {
		if( RootParticleSystem != null && !RootParticleSystem.IsAlive( ) ) {
			Destroy( gameObject, DestroyDelay );
		}
	}
}
