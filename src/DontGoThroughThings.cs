/*
 * Keeps a fast body from passing through things between two physics steps. Each step it compares
 * the body's position with the one a step before. When the body moved farther than half its
 * collider's thickness, it casts a ray along that path, and if the ray meets a collider that does
 * not move, it puts the body back just short of the hit, so the next step sees the contact.
 * DollPart turns it off when the part tears off.
 */
using UnityEngine;

/// <summary>
/// Не даёт быстрому телу пролетать сквозь препятствия между шагами физики.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class DontGoThroughThings : MonoBehaviour
{
    /// <summary>
    /// Доля половины толщины коллайдера, на которую тело остаётся в препятствии после возврата.
    /// </summary>
    [SerializeField]
    private float _skinWidth = 0.1f;

    private Rigidbody _rigidbody;
    private float _minimumExtent;
    private float _partialExtent;
    private Vector3 _previousPosition;

    private void Awake()
    {
        _rigidbody = rigidbody;

        // The thinner half side of the first collider with a size, in the plane of the game. For
        // example, a box of 0.2 by 0.6 gives 0.1, and the body is put back 0.09 before the hit.
        Collider[] colliders = GetComponentsInChildren<Collider>();

        for (int i = 0; i < colliders.Length && _minimumExtent <= 0; i++)
        {
            Vector3 extents = colliders[i].bounds.extents;
            _minimumExtent = Mathf.Min(extents.x, extents.y);
        }

        _partialExtent = _minimumExtent * (1f - _skinWidth);
    }

    private void OnEnable()
    {
        _previousPosition = _rigidbody.position;
    }

    private void FixedUpdate()
    {
        // A kinematic body is placed by the game, not thrown, so only its position is noted.
        if (_minimumExtent <= 0 || _rigidbody.isKinematic)
        {
            _previousPosition = _rigidbody.position;
            return;
        }

        Vector3 movement = _rigidbody.position - _previousPosition;
        float distance = movement.magnitude;

        if (distance > _minimumExtent)
        {
            RaycastHit[] hits = Physics.RaycastAll(_previousPosition, movement, distance);
            float nearest = float.MaxValue;
            Vector3 hitPoint = Vector3.zero;

            for (int i = 0; i < hits.Length; i++)
            {
                // Only things that stay still count: other moving bodies, this body's own
                // colliders among them, and triggers are passed over.
                if (hits[i].collider.isTrigger)
                    continue;
                if (hits[i].rigidbody != null && !hits[i].rigidbody.isKinematic)
                    continue;
                if (hits[i].distance >= nearest)
                    continue;

                nearest = hits[i].distance;
                hitPoint = hits[i].point;
            }

            if (nearest < float.MaxValue)
                _rigidbody.position = hitPoint - movement / distance * _partialExtent;
        }

        _previousPosition = _rigidbody.position;
    }
}
