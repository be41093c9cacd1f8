/*
 * Drops a set number of randomly chosen rigidbody prefabs from inside a rectangle, one at a time
 * with random delays. It returns the chosen prefab indices so a replay can rebuild the same set.
 * Spawn picks every index up front and a coroutine then instantiates them. SpawnForReplay creates
 * the given indices at once, at the spawner position, as kinematic bodies.
 */
using System.Collections;

using ReplaySystem;

using UnityEngine;

public class Spawner : MonoBehaviour
{
	/// <summary>
	/// Filled by Spawn and read later by DoSpawn, so a new Spawn call replaces the array a running
	/// coroutine reads.
	/// </summary>
	private int[] _ids;

	[SerializeField]
	private Rigidbody[] _prefabs;

	[SerializeField]
	private float _minStartSpeed;

	[SerializeField]
	private float _maxStartSpeed = 10;

	[SerializeField]
	private int _amount = 10;

	[SerializeField]
	private float _minDelay;

	[SerializeField]
	private float _maxDelay = 1;

	[SerializeField]
	private Vector2 _zone = Vector2.one;


	private void OnDrawGizmos()
	{
		Gizmos.color = Color.black;
		Gizmos.DrawWireCube(transform.position, _zone);
	}


	public int[] Spawn()
	{
		_ids = new int[_amount];

		for (int i = 0; i < _ids.Length; i++)
		{
			// The integer Range excludes its upper bound, so the picks run from 0 to
			// _prefabs.Length - 1.
			_ids[i] = Random.Range(0, _prefabs.Length);
		}

		StartCoroutine(DoSpawn());

		return _ids;
	}

	public void SpawnForReplay(int[] ids)
	{
		// The loop runs to _amount, so ids needs at least _amount entries.
		for (int i = 0; i < _amount; i++)
		{
			Rigidbody spawned = Instantiate(_prefabs[ids[i]], transform.position, Quaternion.Euler(0, 0, Random.Range(0, 360)));
			spawned.name = "spawned" + i;
			spawned.transform.parent = transform;
			spawned.isKinematic = true;
		}
	}


	private IEnumerator DoSpawn()
	{
		for (int i = 0; i < _amount; i++)
		{
			// The offset lies within half the zone on each axis. For example, a zone of (4, 2)
			// gives x in [-2, 2] and y in [-1, 1].
			Rigidbody spawned = Instantiate(_prefabs[_ids[i]], transform.position + new Vector3(Random.Range(-_zone.x * 0.5f, _zone.x * 0.5f), Random.Range(-_zone.y * 0.5f, _zone.y * 0.5f)), Quaternion.Euler(0, 0, Random.Range(0, 360)));
			spawned.name = "spawned" + i;
			spawned.transform.parent = transform;
			// VelocityChange sets a downward speed whatever the mass.
			spawned.AddForce(Vector3.down * Random.Range(_minStartSpeed, _maxStartSpeed), ForceMode.VelocityChange);

			BaseReplayElement replayElement = spawned.GetComponent<BaseReplayElement>();

			// Bodies are registered with the replay manager only when a Game instance exists.
			if (replayElement != null && Game.Instanse != null)
			{
				Game.Instanse.ReplayManager.AddElement(replayElement);
			}

			yield return new WaitForSeconds(Random.Range(_minDelay, _maxDelay));
		}
	}
}
