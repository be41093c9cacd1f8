/*
 * Collects the options for one MessageBox.Show call through chained setters that each return the
 * same instance; the properties can only be changed through these setters. Unset flags stay false,
 * unset texts stay null so the dialog uses its prefab texts, and unset actions are skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxConfig
{
	#region Public properties

	public bool CancelButton
	{
		get;
		private set;
	}

	public bool AdditionalButton
	{
		get;
		private set;
	}

	public bool InputField
	{
		get;
		private set;
	}

	public string OkButtonText
	{
		get;
		private set;
	}

	public string CancelButtonText
	{
		get;
		private set;
	}

	public string AdditionalButtonText
	{
		get;
		private set;
	}

	public string DefaultInputText
	{
		get;
		private set;
	}

	/// <summary>
	/// The OK, cancel and extra actions receive the filtered input text after the hide animation
	/// has started.
	/// </summary>
	public Action<string> OkAction
	{
		get;
		private set;
	}

	public Action<string> CancelAction
	{
		get;
		private set;
	}

	public Action<string> AdditionalAction
	{
		get;
		private set;
	}

	/// <summary>
	/// The show-start action runs right after the show tweens begin; the show-end action runs when
	/// the window finishes scaling in.
	/// </summary>
	public Action OnShowStartAction
	{
		get;
		private set;
	}

	public Action OnShowEndAction
	{
		get;
		private set;
	}

	/// <summary>
	/// The bool is true when the dialog is closed by OK or the extra button and false for cancel;
	/// the string is the input text.
	/// </summary>
	public Action<bool, string> OnHideStartAction
	{

		get;
		private set;
	}

	public Action<bool, string> OnHideEndAction
	{
		get;
		private set;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// The bool setters default to true, so SetCancelButton() with no argument turns the button on.
	/// </summary>
	public MessageBoxConfig SetCancelButton(bool isEnabled = true)
	{
		CancelButton = isEnabled;
		return this;
	}

	public MessageBoxConfig SetAdditionalButton(bool isEnabled = true)
	{
		AdditionalButton = isEnabled;
		return this;
	}

	public MessageBoxConfig SetInputField(bool isEnabled = true)
	{
		InputField = isEnabled;
		return this;
	}

	public MessageBoxConfig SetOkButtonText(string text)
	{
		OkButtonText = text;
		return this;
	}

	public MessageBoxConfig SetCancelButtonText(string text)
	{
		CancelButtonText = text;
		return this;
	}

	public MessageBoxConfig SetAdditionalButtonText(string text)
	{
		AdditionalButtonText = text;
		return this;
	}

	public MessageBoxConfig SetDefaultInputText(string text)
	{
		DefaultInputText = text;
		return this;
	}

	public MessageBoxConfig SetOkAction(Action<string> action)
	{
		OkAction = action;
		return this;
	}

	public MessageBoxConfig SetCancelAction(Action<string> action)
	{
		CancelAction = action;
		return this;
	}

	public MessageBoxConfig SetAdditionalAction(Action<string> action)
	{
		AdditionalAction = action;
		return this;
	}

	public MessageBoxConfig SetOnShowStartAction(Action action)
	{
		OnShowStartAction = action;
		return this;
	}

	public MessageBoxConfig SetOnShowEndAction(Action action)
	{
		OnShowEndAction = action;
		return this;
	}

	public MessageBoxConfig SetOnHideStartAction(Action<bool, string> action)
	{
		OnHideStartAction = action;
		return this;
	}

	public MessageBoxConfig SetOnHideEndAction(Action<bool, string> action)
	{
		OnHideEndAction = action;
		return this;
	}

	#endregion
}
