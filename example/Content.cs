// The catalogue the game loads from Resources by path, built in code with blank art as Unity's editor would
// have saved the prefabs: dolls and their "NoVehicle" poses (ContentDoll.cs), vehicles and their poses
// (ContentVehicles.cs), levels and props (here), and an icon for every name. Prices are set so that a new
// install (100 coins) owns the free item of each kind, can afford one more and can't afford the last:
//   Levels/   Simple Stairs 0, Slide Down 80, Fun Fans 5000
//   Dolls/    Simple 0, Zombie 90
//   Vehicles/ None 0, Shop Cart 60, Truck 3000
//   Props/    Small Ramp 0, TNT Wall 60, Brick Wall 500
// Every level starts on the same platform (top at y 0, x -6.5 to 2.5) where the poses put the doll and
// vehicle, and has ground, prop placeholders, a spawner of bombs and fans turned by AngularVelocity.
using System.Linq;
using ReplaySystem;
using UnityEngine;

public static partial class Content
{
    public static void Register()
    {
        var doll = BuildDoll("Simple", 0, new Color(1f, 0.85f, 0.7f), 1);
        BuildDoll("Zombie", 90, new Color(0.55f, 0.75f, 0.45f), 1.25f);
        SavePoses(doll, "NoVehicle", Stand, Crouch);
        RegisterVehicles(doll);

        var bomb = B.Prefab(null, () => Bomb(Solid("Bomb", null, 0, 0, 0.5f, 0), 1, false, 60, 4)).GetComponent<Rigidbody>();
        // ground: x, y, width, height, angle of each box besides the start platform; placeholders: x, y of a
        // spot on a surface; the spawner's x, y; fans: x, y, turning speed
        var stairs = Enumerable.Range(0, 6).SelectMany(i => new[] { 3.75f + 2.5f * i, (-1.2f * (i + 1) - 12) / 2, 2.5f, 12 - 1.2f * (i + 1), 0 });
        BuildLevel("Simple Stairs", 0, bomb, stairs.Concat(new[] { 54f, -8.7f, 73, 1, 0, 90, 10, 1, 38, 0 }).ToArray(),
            new[] { 8.75f, -3.6f, 24, -8.2f }, 30, 6, new[] { 34f, -5, 2 }, new Vector2(16, -4), 9);
        BuildLevel("Slide Down", 80, bomb, new[] { 12.28f, -5.45f, 22.4f, 1, -26.57f, 56, -10.5f, 68, 1, 0, 90, 8, 1, 38, 0 },
            new[] { 28f, -10, 38, -10 }, 45, 5, new[] { 50f, -7, -3 }, new Vector2(33, -6), 8);
        BuildLevel("Fun Fans", 5000, bomb, new[] { 46f, -6.5f, 87, 1, 0, 90, 12, 1, 38, 0 },
            new[] { 13f, -6, 30, -6, 40, -6 }, 20, 8, new[] { 10f, -2, 3, 17, -3, -4, 24, -2, 3 }, new Vector2(25, -2), 10);

        BuildProp("Small Ramp", 0, root => Solid("Ramp", root, 0, 0.5f, 3, 0.2f, 20).AddComponent<Ground>());
        BuildProp("TNT Wall", 60, root =>
        {
            for (int i = 0; i < 2; i++) Bomb(Solid("TNT", root, 0, 0.41f + 0.82f * i, 0.8f, 0.8f), 2, true, 150, 6);
        });
        BuildProp("Brick Wall", 500, root =>
        {
            for (int i = 0; i < 3; i++)
            {
                var brick = Solid("Brick", root, 0, 0.26f + 0.51f * i, 1, 0.5f);
                Body(brick, 3, false);
                Sound<HitAudio>(brick, "knock");
                brick.AddComponent<ReplayElement2D>();
            }
        });
    }

    static void BuildLevel(string name, int price, Rigidbody bomb, float[] ground, float[] placeholders, float spawnerX, float spawnerY,
        float[] fans, Vector2 camera, float ortho)
    {
        B.Prefab("Levels/" + name, () =>
        {
            var root = B.Go(name);
            var level = root.AddComponent<Level>();
            B.Set(B.Set(B.Set(level, "_price", price), "_cameraPropsPosition", camera), "_cameraPropsOrtho", ortho);
            Solid("Start", root.transform, -2, -0.5f, 9, 1).AddComponent<Ground>();
            Solid("Ground", root.transform, -7, 9, 1, 20).AddComponent<Ground>(); // the wall behind the start
            for (int i = 0; i < ground.Length; i += 5)
                Solid("Ground", root.transform, ground[i], ground[i + 1], ground[i + 2], ground[i + 3], ground[i + 4]).AddComponent<Ground>();
            for (int i = 0; i < placeholders.Length; i += 2)
            {
                // a clickable spot; its first child is the marker it pops in and out
                var spot = B.Go("Placeholder" + (i / 2 + 1), root.transform, placeholders[i], placeholders[i + 1]);
                var area = spot.AddComponent<BoxCollider>();
                area.size = new Vector3(2, 2, 1);
                area.center = new Vector3(0, 1, 0);
                area.isTrigger = true;
                B.Go("Marker", spot.transform, 0, 1).AddComponent<SpriteRenderer>().sprite = B.Sprite("placeholder");
                spot.AddComponent<PropPlaceholder>();
            }
            var spawner = B.Go("Spawner", root.transform, spawnerX, spawnerY).AddComponent<Spawner>();
            B.Set(B.Set(B.Set(spawner, "_prefabs", new[] { bomb }), "_amount", 4), "_zone", new Vector2(4, 1));
            B.Set(B.Set(B.Set(spawner, "_minDelay", 0.2f), "_maxDelay", 1f), "_maxStartSpeed", 5f);
            for (int i = 0; i < fans.Length; i += 3)
            {
                var fan = Solid("Fan", root.transform, fans[i], fans[i + 1], 4, 0.3f);
                var body = Body(fan, 5, false);
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                B.Set(fan.AddComponent<AngularVelocity>(), "_velocity", fans[i + 2]);
                fan.AddComponent<ReplayElement2D>();
            }
            return root;
        });
        Icon("LevelIcons/", name);
    }

    static void BuildProp(string name, int price, System.Action<Transform> build)
    {
        B.Prefab("Props/" + name, () =>
        {
            var root = B.Go(name);
            B.Set(root.AddComponent<Prop>(), "_price", price);
            build(root.transform);
            return root;
        });
        Icon("PropIcons/", name);
    }

    /// <summary>Makes a solid a bomb (a body with Bomb, its blast particles and sound, and a replay element).</summary>
    static GameObject Bomb(GameObject go, float mass, bool tnt, float force, float radius)
    {
        Body(go, mass, false);
        var bomb = go.AddComponent<Bomb>();
        B.Set(B.Set(B.Set(bomb, "_isTNT", tnt), "_blowForce", force), "_blowRadius", radius);
        B.Set(B.Set(bomb, "_blowParticles", B.Particles(B.Go("Blast", go.transform))), "_sound", B.Audio(go, "blast", 1.5f));
        go.AddComponent<ReplayElement2D>();
        return go;
    }

    /// <summary>A collider with blank art: a box w by h turned by angle, or a circle of diameter w when h is 0.</summary>
    static GameObject Solid(string name, Transform parent, float x, float y, float w, float h, float angle = 0)
    {
        var go = B.Go(name, parent, x, y);
        go.transform.localEulerAngles = new Vector3(0, 0, angle);
        if (h > 0) go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
        else go.AddComponent<SphereCollider>().radius = w / 2;
        go.AddComponent<SpriteRenderer>().sprite = B.Sprite(name);
        return go;
    }

    static Rigidbody Body(GameObject go, float mass, bool kinematic)
    {
        var body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.isKinematic = kinematic;
        return body;
    }

    static void Icon(string folder, string name) { Engine.RegisterResource(folder + name, B.Sprite(name)); }
}
