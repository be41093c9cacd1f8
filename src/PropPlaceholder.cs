/*
 * A clickable spot in a level that reports mouse clicks to its Level and pops its first child in
 * and out with scale tweens. Level.Init must set Level before any click.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PropPlaceholder : MonoBehaviour
{
	private Transform _child;
	private Vector3 _childScale;


	public Level Level { get; private set; }

	public int Index { get; private set; }


	private void Awake()
	{
		_child = transform.GetChild(0);
		// The authored child scale is kept as the target for Show.
		_childScale = _child.localScale;
	}

	private void OnMouseUpAsButton()
	{
		Level.PerformPropPlaceholderClick(this);
	}


	public void Init(Level level, int index)
	{
		Level = level;
		Index = index;
	}


	public void Show()
	{
		Go.killAllTweensWithTarget(_child);
		// The child starts at zero scale, then grows after a 0.15 s delay.
		_child.localScale = Vector3.zero;

		gameObject.SetActive(true);

		Go.to(_child, 0.35f, new GoTweenConfig().scale(_childScale).setEaseType(GoEaseType.BackOut).setDelay(0.15f));
	}

	public void Hide()
	{
		Go.killAllTweensWithTarget(_child);

		// The object is deactivated only after the shrink completes.
		Go.to(_child, 0.35f, new GoTweenConfig().scale(0.0f).setEaseType(GoEaseType.Linear).onComplete(tween => gameObject.SetActive(false)));
	}
}
