namespace UnityEngine
{
    public class Rigidbody : Component { }
    public class Collider : Component { }
    public class HingeJoint : Component { }
}
