/*
 * Tracks whether a rigidbody, or anything chained to it, is touching ground. Each detector records
 * its own contact with a Ground object, plus the last other detector it bumped into. Awake links
 * it to the detector on its joint's connected body. CheckForGrounded walks that graph depth first,
 * through collided detectors and unbroken joint links. A shared list of visited ids stops the walk
 * from looping round a cycle.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Класс, обрабатывающий касания к земле.
/// </summary>
[RequireComponent(typeof (Rigidbody))]
public class GroundDedector : MonoBehaviour
{
    /// <summary>
    /// Объект, к которому прикреплён данный скрипт.
    /// </summary>
    public Rigidbody Rigidbody { get; private set; }

    private bool _touchGround;
    private GroundDedector _collided;
    private readonly List<GdLink> _links = new List<GdLink>();
    private readonly List<int> _checkedIds = new List<int>();

    protected virtual void Awake()
    {
        Rigidbody = rigidbody;

        Joint joint = GetComponent<Joint>();
        
        if (joint == null)
            return;

        if (joint.connectedBody == null)
            return;

        GroundDedector connectedDetector = joint.connectedBody.GetComponent<GroundDedector>();
        
        if (connectedDetector == null)
            return;

        // Both ends hold the same GdLink, so the walk can cross the joint from either side, and
        // one visited id covers both directions.
        var link = new GdLink(joint, connectedDetector, this);

        connectedDetector._links.Add(link);
        _links.Add(link);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Once grounded, later enter events are ignored, so _collided is not updated until the
        // ground contact ends.
        if (_touchGround)
            return;

        _touchGround = collision.gameObject.GetComponent<Ground>() != null;
        
        _collided = collision.gameObject.GetComponent<GroundDedector>();
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        // Any exit clears _collided, even an exit from an object other than the one stored.
        _collided = null;
        
        if (!_touchGround)
            return;

        if (collision.gameObject.GetComponent<Ground>() != null)
        {
            _touchGround = false;
        }
    }

    public bool CheckForGrounded()
    {
        // The list is reused between calls instead of being allocated each time.
        _checkedIds.Clear();

        return Check(this, _checkedIds);
    }

    private static bool Check(GroundDedector detector, List<int> checkedIds)
    {
        // Detectors are marked by instance id, so meeting one a second time ends that branch with
        // false.
        if (checkedIds.Contains(detector.GetInstanceID()))
            return false;
        else
            checkedIds.Add(detector.GetInstanceID());

        if (detector._touchGround)
            return true;

        if (detector._collided != null)
        {
            if (detector._collided._touchGround)
                return true;
            if (Check(detector._collided, checkedIds))
                return true;
        }

        foreach (GdLink gdLink in detector._links)
        {
            // Links are marked by their own negative ids, so each joint is crossed only once per
            // check.
            if (checkedIds.Contains(gdLink.Id))
                continue;

            checkedIds.Add(gdLink.Id);

            // After a joint breaks Unity destroys it, Joint then compares equal to null, and the
            // link is no longer walked.
            if (gdLink.IsBroken)
                continue;

            // One end of each link is the current detector, so only the other end is visited.
            if (gdLink.Parent != detector && Check(gdLink.Parent, checkedIds))
                return true;

            if (gdLink.Child != detector && Check(gdLink.Child, checkedIds))
                return true;
        }

        return false;
    }

    private class GdLink
    {
        private static int _lastId;

        public GdLink(Joint joint, GroundDedector parent, GroundDedector child)
        {
            // Decrementing before assignment makes the first link id -1, then -2, and so on.
            _lastId--;

            Id = _lastId;
            Joint = joint;
            Parent = parent;
            Child = child;
        }

        public int Id { get; private set; }

        public Joint Joint { get; private set; }

        public GroundDedector Parent { get; private set; }

        public GroundDedector Child { get; private set; }

        public bool IsBroken
        {
            get { return Joint == null; }
        }
    }
}
