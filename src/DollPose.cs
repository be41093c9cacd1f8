/*
 * A saved ragdoll pose stored as an asset: the root position and z angle, plus three parallel
 * lists of name, world position and z angle. Save fills the lists by walking the doll's DollPart
 * hierarchy, with an optional "arrow" entry first. Set applies them back, finding each part by
 * name anywhere under the doll. The lists must stay the same length and in matching order. Only
 * the z rotation is kept.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Предустановленная поза куклы для отдельного вида техники.
/// </summary>
public class DollPose : ScriptableObject
{
    /// <summary>
    /// Позиция куклы.
    /// </summary>
    [HideInInspector, SerializeField]
    private Vector3 _position;

    /// <summary>
    /// Угол поворота куклы.
    /// </summary>
    [SerializeField, HideInInspector]
    private float _angle;

    /// <summary>
    /// Названия кусков куклы.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<string> _names = new List<string>();

    /// <summary>
    /// Позиции кусков куклы.
    /// </summary>
    [HideInInspector, SerializeField]
    private List<Vector3> _positions = new List<Vector3>();

    /// <summary>
    /// Углы поворота кусков куклы.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<float> _angles = new List<float>();

    /// <summary>
    /// Сохраняет позу кукле.
    /// </summary>
    /// <param name="doll">Кукла.</param>
    public void Save(Doll doll)
    {
        // All three lists are cleared together, so their indices stay aligned when they are
        // rebuilt.
        _names.Clear();
        _positions.Clear();
        _angles.Clear();

        _position = doll.transform.position;
        _angle = doll.transform.eulerAngles.z;

        // The arrow is stored only when it is active, and always at index 0, which Set relies on.
        if (doll.ArrowEnd != null && doll.ArrowEnd.gameObject.activeSelf)
        {
            _names.Add("arrow");
            _positions.Add(doll.ArrowEnd.transform.position);
            _angles.Add(doll.ArrowEnd.transform.eulerAngles.z);
        }

        SaveParts(doll.transform);
    }

    /// <summary>
    /// Устанавливает позу кукле.
    /// </summary>
    /// <param name="doll">Кукла.</param>
    public void Set(Doll doll)
    {
        doll.transform.position = _position;
        doll.transform.eulerAngles = new Vector3(0, 0, _angle);

        if (doll.ArrowEnd != null)
        {
            // This reads index 0, so a pose applied to a doll with an ArrowEnd must hold at least
            // one entry.
            if (_names[0] == "arrow")
            {
                doll.ArrowEnd.gameObject.SetActive(true);
                doll.ArrowEnd.transform.position = _positions[0];
                doll.ArrowEnd.transform.eulerAngles = new Vector3(0f, 0f, _angles[0]);
            }
            else
            {
                doll.ArrowEnd.gameObject.SetActive(false);
            }
        }

        // The "arrow" entry is also visited here, and is applied again only if a transform named
        // "arrow" exists under the doll.
        for (int i = 0; i < _names.Count; i++)
        {
            string partName = _names[i];
            Transform child = GetChild(doll.transform, partName);

            if (child == null)
                continue;

            // The part keeps its current z, so only its x and y come from the pose.
            child.position = new Vector3(_positions[i].x, _positions[i].y, child.position.z);
            child.eulerAngles = new Vector3(0, 0, _angles[i]);
        }
    }

    private void SaveParts(Transform transform)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            DollPart part = transform.GetChild(i).GetComponent<DollPart>();

            if (part == null)
                continue;

            // Parts that share a name share one slot, so the last one visited overwrites the saved
            // values.
            if (!_names.Contains(part.name))
            {
                _names.Add(part.name);

                _positions.Add(Vector3.zero);
                _angles.Add(0);
            }

            int index = _names.IndexOf(part.name);

            _positions[index] = part.transform.position;
            _angles[index] = part.transform.eulerAngles.z;

            // The walk goes down only through DollPart children; the subtree under any other child
            // is skipped by the continue above.
            SaveParts(part.transform);
        }
    }

    private Transform GetChild(Transform parent, string childName)
    {
        // GetComponentsInChildren includes the parent itself and, by default, skips inactive
        // objects; the first name match is returned.
        var children = parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == childName)
                return children[i];
        }

        return null;
    }
}
