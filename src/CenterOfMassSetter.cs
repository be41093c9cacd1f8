/*
 * Sets the rigidbody's center of mass to an assigned marker, reparented under this object, and
 * draws that marker as a gizmo.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class CenterOfMassSetter : MonoBehaviour 
{
	[SerializeField]
	private Transform _center;

	private void Awake()
	{
		if (_center == null) return;

		_center.parent = transform;
		rigidbody.centerOfMass = _center.transform.localPosition;
	}
	
	private void OnDrawGizmos()
	{
		if (_center == null) return;

		Color color = Color.magenta;
		color.a = 0.5f;
		Gizmos.color = color;
		Gizmos.DrawWireSphere(_center.transform.position, 0.15f);
	}
}
