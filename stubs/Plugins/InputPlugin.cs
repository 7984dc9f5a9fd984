// Stand-in for the native text-input plugin (InputPlugin): no keyboard appears; a person's text comes through Submit.
using System;
using UnityEngine;

public class InputPlugin : MonoBehaviour
{
	public event Action<string> OnSubmit;
	public event Action<string> OnCancelled;

	/// <summary>Opens the native input over the screen with the given text.</summary>
	public void Create(string text, int keyboardType, bool multiLine, bool secure, bool hideInput, string placeholder)
	{
	}

	/// <summary>The text a person typed, handed to the program as the native keyboard's Done would.</summary>
	public void Submit(string text)
	{
		if (OnSubmit != null) OnSubmit(text);
	}
}
