/*
 * A ground surface that spawns dust where hard enough collisions hit it. Each burst is recorded as
 * a ShowDust replay event holding the strength and up to three contact points. ShowDust parses
 * that text to repeat the same emissions. GroundDedector treats touching an object with this
 * component as touching ground.
 */
using UnityEngine;

/// <summary>
/// Класс для создания касания к земле, при столкновении с ней.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Ground : MonoBehaviour
{
    /// <summary>
    /// Название партикла для создания касания к земле.
    /// </summary>
    [SerializeField]
    private string _particleName = "dust";

    /// <summary>
    /// Минимальная сила столкновения для создания касания к земле.
    /// </summary>
    [SerializeField]
    private float _minForceToParticle = 26f;

    private string _path;

    private void Start()
    {
	_path = ReplaySystem.ReplayManager.GetGameObjectPath(transform);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Both speeds are added and truncated. For example, 20.7 + 8.1 = 28.8 becomes 28, which
        // passes the default threshold of 26.
        int force = (int)(collision.relativeVelocity.magnitude + collision.rigidbody.velocity.magnitude);

        var dust = ParticlesManager.Get(_particleName);

        if (dust == null || force < _minForceToParticle)
            return;

        // Heavier bodies give a stronger burst. For example, force 28 and mass 2 give 28 * 2.5 /
        // 200 = 0.35.
        float particlesForce = force * (1 + collision.rigidbody.mass * 0.75f) / 200;
        
        // Bombs raise a tenth of the normal dust.
        if (collision.gameObject.GetComponent<Bomb>())
            particlesForce *= 0.1f;

        string parameters = particlesForce.ToString();

        // At most three contact points are used, and each one is both emitted and appended to the
        // event text as "_x;y;z".
        for (var i = 0; i < collision.contacts.Length && i < 3; i++)
        {
            dust.Emit(collision.contacts[i].point, 0, particlesForce);

            parameters += "_" + collision.contacts[i].point.x + ";" +
                collision.contacts[i].point.y + ";" +
                collision.contacts[i].point.z;
        }

        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
            Game.Instanse.ReplayManager.AddEvent(_path, "ShowDust", parameters);
    }

    public void ShowDust(string parameters)
    {
        ParticleElement dust = ParticlesManager.Get(_particleName);
        if (dust == null)
            return;

        var fields = parameters.Split('_');
        var particlesForce = float.Parse(fields[0]);

        // Index 0 holds the strength, so every later part is one recorded point.
        for (int i = 1; i < fields.Length; i++)
        {
            var coordinates = fields[i].Split(';');
            var particlesPos = new Vector3(
            float.Parse(coordinates[0]),
            float.Parse(coordinates[1]),
            float.Parse(coordinates[2]));

            dust.Emit(particlesPos, 0, particlesForce);
        }
    }
}
