/*
 * A level root that collects its child prop placeholders and spawners on Awake and relays
 * placeholder clicks through one event. Spawn fills the shared static SpawnIds with one
 * prefab-index array per spawner, in hierarchy order. SpawnForReplay feeds such a list back to the
 * same spawners by position. The list therefore has to come from a level with the same spawner
 * layout.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Level : BaseShopElement
{
	[SerializeField] private Vector2 _cameraPropsPosition;
	[SerializeField] private float _cameraPropsOrtho = 5;

	/// <summary>
	/// Static, so the last recorded spawn survives past this instance. Index i holds the picks of
	/// Spawners[i].
	/// </summary>
	public static List<int[]> SpawnIds = new List<int[]>();

	public event Action<PropPlaceholder> PropPlaceholderClick;

	public string Name { get; private set; }

	public PropPlaceholder[] PropPlaceholders { get; private set; }

	public Spawner[] Spawners { get; private set; }


	public Vector2 CameraPropsPosition
	{
		get { return _cameraPropsPosition; }
	}

	public float CameraPropsOrtho
	{
		get { return _cameraPropsOrtho; }
	}


	private void Awake()
	{
		// Instantiated copies carry a "(Clone)" suffix, and stripping it makes Name match the
		// prefab name.
		Name = name.Replace("(Clone)", string.Empty);

		PropPlaceholders = GetComponentsInChildren<PropPlaceholder>();
		Spawners = GetComponentsInChildren<Spawner>();

		for (int i = 0; i < PropPlaceholders.Length; i++)
		{
			// The index is the placeholder's position among the children, in hierarchy order.
			PropPlaceholders[i].Init(this, i);
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		// The orthographic size is half the view height, so the box side is ortho times 2. For
		// example, 5 draws a 10 by 10 square.
		Gizmos.DrawWireCube(_cameraPropsPosition, Vector2.one * _cameraPropsOrtho * 2);
	}


	public void SetPropPlaceholdersVisibility(bool isVisible)
	{
		for (int i = 0; i < PropPlaceholders.Length; i++)
		{
			if (isVisible)
				PropPlaceholders[i].Show();
			else
				PropPlaceholders[i].Hide();
		}
	}

	public void PerformPropPlaceholderClick(PropPlaceholder propPlaceholder)
	{
		if (PropPlaceholderClick != null)
			PropPlaceholderClick(propPlaceholder);
	}

	public void Spawn()
	{
		SpawnIds.Clear();

		for (int i = 0; i < Spawners.Length; i++)
		{
			SpawnIds.Add( Spawners[i].Spawn() );
		}
	}

	public void SpawnForReplay(List<int[]> spawnIds)
	{
		if (spawnIds == null)
			return;

		// The given list is stored as is and indexed per spawner, so it needs at least one entry
		// per spawner.
		SpawnIds = spawnIds;

		for (int i = 0; i < Spawners.Length; i++)
		{
			Spawners[i].SpawnForReplay(SpawnIds[i]);
		}
	}
}
