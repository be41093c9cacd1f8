/*
 * Plays a random hit clip when this body strikes anything that is not a doll part, louder for
 * faster impacts.
 */
using UnityEngine;
 
[RequireComponent(typeof(Rigidbody))]
public class HitAudio : RandomAudio
{
	[SerializeField]
	private float _minForceToSound = 10;
	[SerializeField]
	private float _maxForceToSound = 30;
 
	void OnCollisionEnter(Collision collision)
	{
		var part = collision.gameObject.GetComponent<DollPart>();
		if (part != null)
			return;
 
		float force = collision.relativeVelocity.magnitude;
		if (force < _minForceToSound)
			return;
 
		// At speed 15 with the default max of 30 the volume scale is 0.5. Speeds above the max
		// give more than 1.
		Play(force / _maxForceToSound);
	}
}
