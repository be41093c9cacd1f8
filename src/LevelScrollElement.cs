/*
 * Turns off this entry's content while it has scrolled more than 0.6 of its width past either
 * screen edge, and turns it back on when it returns.
 */
using UnityEngine;

public class LevelScrollElement : ScrollElement
{
	private RectTransform _rectTransform;

	[SerializeField]
	private GameObject _content;


	protected override void Awake()
	{
		base.Awake();

		_rectTransform = GetComponent<RectTransform>();
	}

	private void Update()
	{
		// The two branches use opposite bounds (<= versus >), so at any x at most one of them
		// changes the state.
		if (_content.activeSelf &&
			(_rectTransform.position.x <= -_rectTransform.rect.width * 0.6f || _rectTransform.position.x > Screen.width + _rectTransform.rect.width * 0.6f))
		{
			_content.SetActive(false);
		}
		else if (!_content.activeSelf
			&& _rectTransform.position.x > -_rectTransform.rect.width * 0.6f && _rectTransform.position.x <= Screen.width + _rectTransform.rect.width * 0.6f)
		{
			_content.SetActive(true);
		}
	}
}
