/*
 * A vehicle piece that adds breakage handling to ground detection. When Unity reports that its
 * joint broke, it marks itself broken and works out a strength from the break force and its mass.
 * It then emits the vehicle's crash particles midway toward the connected body, adds score and
 * goal progress, and plays a sound. Finally it records a ShowCrash event, so a replay can emit the
 * same burst again. Vehicle must be assigned, as Vehicle.Awake does, before a break happens.
 */
using UnityEngine;

/// <summary>
/// Класс, для обработки поломок кусков техники.
/// </summary>
public class VehiclePart : GroundDedector
{
    /// <summary>
    /// Техника, которая использует данную часть.
    /// </summary>
    public Vehicle Vehicle { get; set; }

    /// <summary>
    /// Уже сломалась эта часть или нет.
    /// </summary>
    public bool IsBroken { get; private set; }

    protected string _path;
    private Vector3 _breakPosition;

    /// <summary>
    /// Звук, который будет проигрываться при поломке.
    /// </summary>
    [SerializeField]
    private RandomAudio _crashAudio;

    protected override void Awake()
    {
        base.Awake();

        Joint joint = GetComponent<Joint>();

        if (joint == null)
            return;

        // The midpoint between the two bodies, kept in this part's space, is where the effect goes at
        // break time, however the part has turned by then.
        _breakPosition = transform.InverseTransformPoint((joint.connectedBody.transform.position + transform.position) * 0.5f);
    }

    private void Start()
    {
        _path = ReplaySystem.ReplayManager.GetGameObjectPath(transform);
    }

    private void OnJointBreak(float breakForce)
    {
        IsBroken = true;

        // Only force above 1.1e9 counts. For example, breakForce 1.2e9 gives 120 - 110 = 10, then
        // 10 * 2 = 20, and with mass 4 adds 1 for 21. A weaker break leaves just mass * 0.25.
        float particlesForce = Mathf.Clamp(
            breakForce / 10000000f - 110f, 0, float.MaxValue) * 2f + rigidbody.mass * 0.25f;
        Vector3 particlesPos = transform.TransformPoint(_breakPosition);

        ParticleElement crash = ParticlesManager.Get(Vehicle.CrashParticleName);
        if (crash != null)
            crash.Emit(particlesPos, 0, particlesForce);

        // Score is the strength times 100, rounded, so a strength of 21 gives 2100.
        if (Game.Instanse != null)
            Game.Instanse.ScorePanel.AddScore(
                Mathf.RoundToInt(particlesForce * 100),
                ScoreType.VehicleBreak);

        if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.VehicleParts)
            App.UserData.GoalValue.Add(1);

        if (_crashAudio != null)
            _crashAudio.Play(particlesForce * 0.125f);

        string crashParameters = particlesForce.ToString();

        // The event text has the form "force_x;y;z", which ShowCrash splits on '_' and then ';'.
        crashParameters += "_" + particlesPos.x + ";" + particlesPos.y + ";" + particlesPos.z;

        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
            Game.Instanse.ReplayManager.AddEvent(_path, "ShowCrash", crashParameters);
    }

    public void ShowCrash(string parameters)
    {
        ParticleElement crash = ParticlesManager.Get(Vehicle.CrashParticleName);
        if (crash == null)
            return;

        // The position is taken as recorded, in world space, not relative to where this part is
        // now.
        var forceAndPosition = parameters.Split('_');
        var particlesForce = float.Parse(forceAndPosition[0]);

        var coordinates = forceAndPosition[1].Split(';');
        var particlesPos = new Vector3(
            float.Parse(coordinates[0]),
            float.Parse(coordinates[1]),
            float.Parse(coordinates[2]));

        crash.Emit(particlesPos, 0, particlesForce);
    }
}
