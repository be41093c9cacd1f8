// The dolls ("Dolls/"): a Doll root with the 14 parts Doll looks up by name, each a DollPart with its body,
// collider, blank sprite, hinge to its parent part (with a break force), bone, hit and bone-break sounds,
// DontGoThroughThings and replay element; the arrow, the holders, the scream, the "ouch" and the tear blood.
// Poses are made by placing the prefab's parts from a skeleton (angles per part) and DollPose.Save.
using System.Collections.Generic;
using System.Linq;
using ReplaySystem;
using UnityEngine;

public static partial class Content
{
    // name, parent, DollPart desc, where it hangs on its parent (fraction of the parent's length from the
    // parent's pivot), whether it grows up from its pivot (else down), length, width (0: a circle of the
    // length's diameter), mass, damage multiplier, joint break force.
    static readonly (string name, string parent, string desc, float at, bool up, float length, float width, float mass, float damage, float breakForce)[] Parts =
    {
        ("spine1", null, "Spine", 0, true, 0.25f, 0.30f, 3f, 1.5f, 0),
        ("spine2", "spine1", "Spine", 1, true, 0.25f, 0.30f, 2.5f, 1.5f, 6000),
        ("spine3", "spine2", "Spine", 1, true, 0.25f, 0.32f, 2.5f, 1.5f, 6000),
        ("head", "spine3", "Head", 1, true, 0.30f, 0, 1.5f, 2f, 3500),
        ("armLU", "spine3", "Arm", 0.8f, false, 0.30f, 0.10f, 0.8f, 1, 1500),
        ("armLL", "armLU", "Arm", 1, false, 0.30f, 0.09f, 0.6f, 1, 1200),
        ("armRU", "spine3", "Arm", 0.8f, false, 0.30f, 0.10f, 0.8f, 1, 1500),
        ("armRL", "armRU", "Arm", 1, false, 0.30f, 0.09f, 0.6f, 1, 1200),
        ("legLU", "spine1", "Leg", 0, false, 0.38f, 0.13f, 1.5f, 1, 2500),
        ("legLL", "legLU", "Leg", 1, false, 0.38f, 0.11f, 1.2f, 1, 2000),
        ("legRU", "spine1", "Leg", 0, false, 0.38f, 0.13f, 1.5f, 1, 2500),
        ("legRL", "legRU", "Leg", 1, false, 0.38f, 0.11f, 1.2f, 1, 2000),
        ("footL", "legLL", "Leg", 1, false, 0.22f, 0.08f, 0.5f, 0.75f, 1200),
        ("footR", "legRL", "Leg", 1, false, 0.22f, 0.08f, 0.5f, 0.75f, 1200),
    };

    const float ArrowLength = 0.3f;

    // Poses: the hip (spine1's pivot), the arrow's angle and each part's z angle in the order above (spine1,
    // spine2, spine3, head, armLU, armLL, armRU, armRL, legLU, legLL, legRU, legRL, footL, footR). Ground is y 0.
    static readonly float[] Stand = { 0, 0.81f, 20, 0, 0, 0, 0, -60, -30, -50, -20, 5, 0, -5, 0, 90, 90 };
    static readonly float[] Crouch = { 0, 0.64f, 30, -20, -25, -30, -20, -100, -60, -85, -45, 50, -30, 40, -40, 90, 90 };

    /// <summary>Builds and registers a doll and its icon; strength scales its joints' break forces and its damage to break a bone.</summary>
    static Doll BuildDoll(string name, int price, Color skin, float strength)
    {
        var prefab = B.Prefab("Dolls/" + name, () =>
        {
            var root = B.Go(name);
            var doll = root.AddComponent<Doll>();
            B.Set(doll, "_price", price);
            doll.MinDamage = 10;
            doll.DamageToBrake = Mathf.RoundToInt(40 * strength);
            doll.ScreamSound = B.Audio(B.Go("ScreamSound", root.transform), "scream", 2f);
            doll.OuchSound = Sound<RandomAudio>(B.Go("OuchSound", root.transform), "ouch");
            var hit = Sound<RandomAudio>(B.Go("HitSound", root.transform), "hit");
            var crack = Sound<RandomAudio>(B.Go("BoneSound", root.transform), "crack");
            doll.TearBloodPrefab = B.Prefab(null, () => B.Particles(B.Go("TearBlood")).gameObject).GetComponent<ParticleSystem>();
            var bodies = new Dictionary<string, Rigidbody>();
            foreach (var p in Parts)
            {
                var go = Solid(p.name, root.transform, 0, 0, p.width > 0 ? p.width : p.length, p.width > 0 ? p.length : 0);
                go.GetComponent<SpriteRenderer>().color = skin;
                var body = Body(go, p.mass, true);
                if (p.parent != null)
                {
                    var joint = go.AddComponent<HingeJoint>();
                    joint.connectedBody = bodies[p.parent];
                    joint.anchor = new Vector3(0, p.up ? -p.length / 2 : p.length / 2, 0);
                    joint.axis = Vector3.forward;
                    joint.breakForce = joint.breakTorque = p.breakForce * strength;
                }
                var bone = B.Go("bone", go.transform).AddComponent<SpriteRenderer>();
                bone.sprite = B.Sprite("bone");
                var part = go.AddComponent<DollPart>();
                B.Set(B.Set(B.Set(B.Set(B.Set(part, "_desc", p.desc), "_bone", bone), "_bodyHit", hit), "_boneBreak", crack), "_damageMultiplier", p.damage);
                go.AddComponent<DontGoThroughThings>();
                go.AddComponent<ReplayElement2D>();
                bodies[p.name] = body;
            }
            var arrow = B.Go("ArrowEnd", root.transform);
            arrow.AddComponent<SpriteRenderer>().sprite = B.Sprite("arrow");
            doll.ArrowEnd = arrow.transform;
            doll.ArrowStart = B.Go("ArrowStart", arrow.transform, -ArrowLength, 0).transform;
            // where the doll holds on to a vehicle: both hands and the seat
            doll.Holders = new[] { ("armLL", -0.15f), ("armRL", -0.15f), ("spine1", -0.125f) }
                .Select(h => B.Go("holder", root.transform.Find(h.Item1), 0, h.Item2).transform).ToArray();
            Place(doll, Stand);
            return root;
        }).GetComponent<Doll>();
        Icon("DollIcons/", name);
        return prefab;
    }

    /// <summary>Places the doll's parts and arrow in a pose (see Stand); the root stays at the origin.</summary>
    static void Place(Doll doll, float[] pose)
    {
        var pivots = new Dictionary<string, Vector2>();
        var axes = new Dictionary<string, Vector2>();
        for (int i = 0; i < Parts.Length; i++)
        {
            var p = Parts[i];
            float angle = pose[3 + i] * Mathf.Deg2Rad;
            var axis = (p.up ? new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle)) : new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle))) * p.length;
            var pivot = p.parent == null ? new Vector2(pose[0], pose[1]) : pivots[p.parent] + axes[p.parent] * p.at;
            pivots[p.name] = pivot;
            axes[p.name] = axis;
            var t = doll.transform.Find(p.name);
            t.position = pivot + axis * 0.5f;
            t.eulerAngles = new Vector3(0, 0, pose[3 + i]);
        }
        // the arrow ends at the back, where spine1 meets spine2, and points forward
        float spine2Angle = pose[4] * Mathf.Deg2Rad;
        doll.ArrowEnd.position = pivots["spine2"] - new Vector2(Mathf.Cos(spine2Angle), Mathf.Sin(spine2Angle)) * 0.16f;
        doll.ArrowEnd.eulerAngles = new Vector3(0, 0, pose[2]);
    }

    /// <summary>Saves the doll in each pose as "Poses/folder/PoseN" (DollPose.Save reads the placed prefab).</summary>
    static void SavePoses(Doll doll, string folder, params float[][] poses)
    {
        for (int i = 0; i < poses.Length; i++)
        {
            Place(doll, poses[i]);
            var pose = ScriptableObject.CreateInstance<DollPose>();
            pose.name = "Pose" + (i + 1);
            pose.Save(doll);
            Engine.RegisterResource("Poses/" + folder + "/" + pose.name, pose);
        }
        Place(doll, Stand);
    }

    /// <summary>A random sound (RandomAudio, HitAudio) with two silent clips.</summary>
    static T Sound<T>(GameObject go, string clip) where T : RandomAudio
    {
        B.Audio(go, clip, 0.5f);
        var sound = go.AddComponent<T>();
        sound.Clips = new[] { B.Clip(clip + "1", 0.4f), B.Clip(clip + "2", 0.6f) };
        return sound;
    }
}
