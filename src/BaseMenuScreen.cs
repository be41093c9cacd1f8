/*
 * Fades a screen's CanvasGroup in and out with tweens that ignore time scale. The object is
 * activated before the fade-in and deactivated once the fade-out finishes.
 */
using UnityEngine;

/// <summary>
/// Base class for screens
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(CanvasGroup))]
public abstract class BaseMenuScreen : MonoBehaviour
{
	[SerializeField]
	private bool _showBack = true;

	private CanvasGroup _canvasGroup;


	protected CanvasGroup CanvasGroup
	{
		get
		{
			// The CanvasGroup is fetched lazily so it is also available before Awake order
			// settles.
			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}
			return _canvasGroup;
		}
	}

	public bool IsShowBackground
	{
		get { return _showBack; }
	}


	public virtual void Show(float time = 0.5f)
	{
		// Killing any running fade stops an unfinished Hide from deactivating the object after
		// this Show.
		Go.killAllTweensWithTarget(CanvasGroup);

		gameObject.SetActive(true);
		CanvasGroup.alpha = 0;

		// The group becomes interactable only once the fade-in finishes.
		Go.to(CanvasGroup, time,
			new GoTweenConfig().floatProp("alpha", 1, false).setEaseType(GoEaseType.CubicOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.onComplete(tween => CanvasGroup.interactable = true));
	}

	public virtual void Hide(float time = 0.5f)
	{
		Go.killAllTweensWithTarget(CanvasGroup);
		CanvasGroup.alpha = 1;
		CanvasGroup.interactable = false;

		// Deactivation waits for the tween to complete, so a screen stays active during its
		// fade-out.
		Go.to(CanvasGroup, time,
			new GoTweenConfig().
					floatProp("alpha", 0, false).
					setEaseType(GoEaseType.CubicOut).
					setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).
					onComplete(tween => gameObject.SetActive(false)));
	}
}
