/*
 * A static name-to-element lookup. Awake registers every ParticleElement under this object by its
 * lowercased name, replacing any earlier entries. Get matches names without regard to case and
 * returns null for an unknown name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс, за работу частичек в сцене.
/// </summary>
public class ParticlesManager : MonoBehaviour
{
    private static ParticlesManager _instance;

    /// <summary>
    /// The dictionary is static, so Get works without an instance, and it is rebuilt on every
    /// Awake.
    /// </summary>
    private static Dictionary<string, ParticleElement> _elements = new Dictionary<string, ParticleElement>();

    private void Awake()
    {
        if (_instance == null)
            _instance = this;

        _elements.Clear();

        ParticleElement[] particles = GetComponentsInChildren<ParticleElement>();

        foreach (ParticleElement particle in particles)
        {
            // Names must be unique ignoring case, because Dictionary.Add throws on a duplicate
            // key.
            _elements.Add(particle.name.ToLower(), particle);
        }
    }

    /// <summary>
    /// Получает заранее созданный элемент частички.
    /// </summary>
    /// <param name="particleName">Название частички.</param>
    /// <returns>Элемент частички.</returns>
    public static ParticleElement Get(string particleName)
    {
        return !_elements.ContainsKey(particleName.ToLower()) ? null : _elements[particleName.ToLower()];
    }
}
