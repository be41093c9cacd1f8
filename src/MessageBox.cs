/*
 * Shows one shared modal dialog loaded from a prefab in Resources, with a message, an OK button
 * and an optional cancel button, extra button and text input. The dialog animates in and out with
 * tweens that ignore the time scale. Show builds the instance on first use, keeps the given
 * MessageBoxConfig in a static field and starts the fade and scale-in tweens. The button listeners
 * registered in Awake call Hide and then the configured action with the input text. Hide reverses
 * the tweens and deactivates the object when the window reaches zero scale, which is what lets the
 * next Show through.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {
	#region Statics

	#region Variables

	/// <summary>
	/// Created once on the first Show and reused; its activeSelf flag is the only record of whether
	/// a dialog is open.
	/// </summary>
	private static MessageBox _instance;

	private static MessageBoxConfig _config;

	private static string _okDefaultText;

	private static string _cancelDefaultText;

	private static string _inputDefaultText;

	private static Color _backColor;

	/// <summary>
	/// Same as the prefab backdrop colour but with alpha 0; the backdrop fades between this and
	/// _backColor.
	/// </summary>
	private static Color _backColorTransparent;

	#endregion

	#region Public properties

	public static bool IsShowing
	{

		get
		{
			return _instance != null && _instance.gameObject.activeSelf;
		}

	}

	#endregion

	#region Public methods

	public static void Show(string text, MessageBoxConfig config = null)
	{
		if(_instance == null) // Первый запуск, создаём объект
		{
			// Loads the prefab named after the class, so a MessageBox prefab must exist in a
			// Resources folder.
			_instance = Instantiate<MessageBox>(Resources.Load<MessageBox>(typeof(MessageBox).Name));
			
			_backColor = _instance._black.color;
			_backColorTransparent = _backColor;
			_backColorTransparent.a = 0f;
			_instance._black.color = _backColorTransparent;

			_instance._window.localScale = Vector3.zero;

			// The prefab texts are captured before any config overwrites them, so later dialogs
			// that pass null or empty texts fall back to these.
			_okDefaultText = _instance._okButton.GetComponentInChildren<Text>().text;
			_cancelDefaultText = _instance._cancelButton.GetComponentInChildren<Text>().text;
			_inputDefaultText = _instance._inputField.placeholder.GetComponent<Text>().text;

			_instance.gameObject.SetActive(false);
		}

		// While a dialog is open, a second Show is ignored entirely, including its config and
		// callbacks.
		if(_instance.gameObject.activeSelf) // Уже открыт диалог, повтороное открытие не нужно
			return;

		_instance.gameObject.SetActive(true);
		_instance._okButton.interactable = _instance._cancelButton.interactable = _instance._additionalButton.interactable = true;

		_config = config != null ? config : new MessageBoxConfig();

		_instance._text.text = text;
		_instance._cancelButton.gameObject.SetActive(_config.CancelButton);
		_instance._additionalButton.gameObject.SetActive(_config.AdditionalButton);
		_instance._inputField.text = string.Empty;
		_instance._inputField.gameObject.SetActive(_config.InputField);

		_instance._okButton.GetComponentInChildren<Text>().text = string.IsNullOrEmpty(_config.OkButtonText) ? _okDefaultText : _config.OkButtonText;
		if(_config.CancelButton)
			_instance._cancelButton.GetComponentInChildren<Text>().text = string.IsNullOrEmpty(_config.CancelButtonText) ? _cancelDefaultText : _config.CancelButtonText;

		if(_config.AdditionalButton)
			_instance._additionalButton.GetComponentInChildren<Text>().text = string.IsNullOrEmpty(_config.AdditionalButtonText) ? string.Empty : _config.AdditionalButtonText;

		if(_config.InputField)
			_instance._inputField.placeholder.GetComponent<Text>().text = string.IsNullOrEmpty(_config.DefaultInputText) ? _inputDefaultText : _config.DefaultInputText;

		Go.killAllTweensWithTarget(_instance._black);
		Go.killAllTweensWithTarget(_instance._window);

		Go.to(_instance._black, _instance._showTime, new GoTweenConfig()
			.colorProp("color", _backColor, false)
			.setEaseType(GoEaseType.Linear)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

		Go.to(_instance._window, _instance._showTime, new GoTweenConfig()
			.scale(1f, false)
			.setEaseType(GoEaseType.BackOut)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
			.onComplete(tween =>
			{
				if(_config.OnShowEndAction != null)
					_config.OnShowEndAction();
			}));

		// Fires as soon as the tweens start, before OnShowEndAction, which waits for the scale
		// tween to finish.
		if(_config.OnShowStartAction != null)
			_config.OnShowStartAction();
	}

	#endregion

	#endregion

	#region MonoBehaviour

	#region Variables

	[SerializeField]
	private Image _black;

	[SerializeField]
	private Transform _window;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private InputField _inputField;

	[SerializeField]
	private Button _okButton;

	[SerializeField]
	private Button _cancelButton;

	[SerializeField]
	private Button _additionalButton;

	#endregion

	#region Properties

	[SerializeField]
	private bool _correctInputFieldAsName = true;

	[SerializeField]
	private float _showTime = .5f;

	[SerializeField]
	private float _hideTime = .5f;

	#endregion

	#region Public methods

	/// <summary>
	/// OK and the extra button hide with the ok flag set to true, cancel with false. Each one hides
	/// first and then passes the current input text, which is empty when the input field is off
	/// because Show clears it.
	/// </summary>
	private void Awake()
	{
		_okButton.onClick.AddListener(() =>
		{
			Hide(true);

			if(_config.OkAction != null)
				_config.OkAction(_inputField.text);
		});

		_cancelButton.onClick.AddListener(() =>
		{
			Hide(false);

			if(_config.CancelAction != null)
				_config.CancelAction(_inputField.text);
		});

		_additionalButton.onClick.AddListener(() =>
		{
			Hide(true);

			if(_config.AdditionalAction != null)
				_config.AdditionalAction(_inputField.text);
		});

		_inputField.onValueChange.AddListener(text =>
		{
			// Отфильтровывание текста в поле ваода по буквам и цифрам и пробелам
			string filteredText = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				if(Char.IsLetterOrDigit(text[i]) || text[i] == ' ')
				{
					filteredText += text[i];
				}
			}
			_inputField.text = filteredText;
		});
	}

	private void OnDestroy()
	{
		_okButton.onClick.RemoveAllListeners();
		_cancelButton.onClick.RemoveAllListeners();
		_additionalButton.onClick.RemoveAllListeners();
		_inputField.onValueChange.RemoveAllListeners();
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Спрятать и деактивировать диалоговое окно
	/// </summary>
	private void Hide(bool ok)
	{
		// Returns only for an already hidden dialog; the object stays active until the scale-out
		// tween completes.
		if(!gameObject.activeSelf)
			return;
		// The buttons stay off until the next Show, so a click during the hide can't run Hide and the actions again.
		_okButton.interactable = _cancelButton.interactable = _additionalButton.interactable = false;

		Go.to(_instance._black, _instance._hideTime, new GoTweenConfig()
			.colorProp("color", _backColorTransparent, false)
			.setEaseType(GoEaseType.Linear)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

		Go.to(_instance._window, _instance._hideTime, new GoTweenConfig()
			.scale(0f, false)
			.setEaseType(ok ? GoEaseType.BackIn : GoEaseType.CubicIn)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
			.onComplete(tween =>
			{
				// Deactivating here rather than at the start of Hide keeps the window visible for
				// the whole animation and keeps IsShowing true until it ends.
				gameObject.SetActive(false);

				if(_config.OnHideEndAction != null)
					_config.OnHideEndAction(ok, _inputField.text);
			}));

		if(_config.OnHideStartAction != null)
			_config.OnHideStartAction(ok, _inputField.text);
	}

	#endregion

	#endregion
}
