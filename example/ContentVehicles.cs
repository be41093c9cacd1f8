// The vehicles ("Vehicles/"): "None" (free; the window's choice of no vehicle, never instantiated), the Shop Cart
// (pushed, no engine) and the Truck (motor wheels and engine audio). Each is a Vehicle root with a replay
// element and its parts: the first is the main body, the others hang on it by a FixedJoint (parts) or a
// HingeJoint (wheels), all kinematic until Vehicle.StartSimulate. The doll's holders (hands, seat) meet the
// parts in the vehicle's poses ("Poses/<vehicle>/"). The root stands 2 above the ground its wheels touch.
using UnityEngine;

public static partial class Content
{
    const float Lift = 2;

    // Poses on the vehicles (see Stand): seated, hands on the front; and seated with the arms up.
    static readonly float[] CartSit = { 0.1f, 0.65f, 20, -10, -20, -30, -20, 78.8f, 49.2f, 70, 45, 90, 90, 88, 92, 180, 180 };
    static readonly float[] CartCheer = { 0.1f, 0.65f, 20, -10, -20, -30, -20, 125, 150, 115, 140, 90, 90, 88, 92, 180, 180 };
    static readonly float[] TruckSit = { -0.3f, 1.68f, 20, -10, -20, -30, -20, 70.1f, 52.7f, 75, 55, 90, 0, 92, -2, 90, 90 };
    static readonly float[] TruckCheer = { -0.3f, 1.68f, 20, -10, -20, -30, -20, 125, 150, 115, 140, 90, 0, 92, -2, 90, 90 };

    static void RegisterVehicles(Doll doll)
    {
        B.Prefab("Vehicles/None", () =>
        {
            var go = B.Go("None");
            B.Set(go.AddComponent<Vehicle>(), "_price", 0);
            return go;
        });
        Icon("VehicleIcons/", "None");
        // parts: name, kind (b: main body, p: part on a FixedJoint, w: wheel, m: motor wheel), world x and y
        // of its middle, width and height (height 0: a wheel of that diameter), mass, joint break force
        BuildVehicle("Shop Cart", 60, 0, 0, new Vector2(500, 60), false,
            ("base", 'b', 0.1f, 0.5f, 1.8f, 0.15f, 4, 0), ("front", 'p', 1f, 0.86f, 0.08f, 0.58f, 0.5f, 150),
            ("back", 'p', -0.75f, 0.8f, 0.08f, 0.45f, 0.5f, 150),
            ("wheelB", 'w', -0.55f, 0.16f, 0.3f, 0, 0.4f, 200), ("wheelF", 'w', 0.75f, 0.16f, 0.3f, 0, 0.4f, 200));
        SavePoses(doll, "Shop Cart", CartSit, CartCheer);
        BuildVehicle("Truck", 3000, 720, 40, new Vector2(2500, 250), true,
            ("body", 'b', 0, 1f, 3.4f, 0.5f, 20, 0), ("cabin", 'p', 1.1f, 1.7f, 1.1f, 0.9f, 3, 2000),
            ("seat", 'p', -0.3f, 1.43f, 0.5f, 0.36f, 1, 600),
            ("wheelB", 'm', -1f, 0.41f, 0.8f, 0, 2, 1500), ("wheelF", 'm', 1.1f, 0.41f, 0.8f, 0, 2, 1500));
        SavePoses(doll, "Truck", TruckSit, TruckCheer);
    }

    static void BuildVehicle(string name, int price, int speed, int torque, Vector2 push, bool engine,
        params (string name, char kind, float x, float y, float w, float h, float mass, float breakForce)[] parts)
    {
        B.Prefab("Vehicles/" + name, () =>
        {
            var root = B.Go(name, null, 0, Lift);
            var vehicle = root.AddComponent<Vehicle>();
            root.AddComponent<VehicleReplayElement>();
            var crash = Sound<RandomAudio>(B.Go("CrashSound", root.transform), "crash");
            Rigidbody main = null;
            foreach (var p in parts)
            {
                var go = Solid(p.name, root.transform, p.x, p.y - Lift, p.w, p.h);
                var body = Body(go, p.mass, true);
                if (main == null) main = body;
                else
                {
                    var joint = p.kind == 'p' ? (Joint)go.AddComponent<FixedJoint>() : go.AddComponent<HingeJoint>();
                    joint.connectedBody = main;
                    joint.breakForce = joint.breakTorque = p.breakForce;
                    if (joint is HingeJoint hinge)
                    {
                        hinge.axis = Vector3.back; // a positive speed turns it clockwise: forward, to the right
                        hinge.useMotor = p.kind == 'm';
                    }
                }
                B.Set(p.kind == 'w' || p.kind == 'm' ? go.AddComponent<VehicleWheel>() : go.AddComponent<VehiclePart>(), "_crashAudio", crash);
                if (p.kind == 'w' || p.kind == 'm') go.AddComponent<VehicleWheelReplayElement>();
                else
                {
                    go.AddComponent<ReplaySystem.ReplayElement2D>();
                    Sound<HitAudio>(go, "knock");
                }
            }
            B.Set(B.Set(B.Set(vehicle, "_price", price), "_speed", speed), "_maxTorque", torque);
            B.Set(B.Set(B.Set(vehicle, "_pushBody", main), "_pushBodyForce", push), "_addDollHoldersBreakForce", 50);
            if (engine)
            {
                var audio = B.Audio(B.Go("Engine", root.transform), "engine", 2);
                audio.loop = audio.playOnAwake = true;
                B.Set(vehicle, "_engineAudio", B.Set(audio.gameObject.AddComponent<EngineAudio>(), "MaxPitch", 3f));
            }
            return root;
        });
        Icon("VehicleIcons/", name);
    }
}
