using UnityEngine.UI;

/// <summary>
/// An input field paired with the text it holds after translation.
/// </summary>
public class LocalizedInputField
{
	public Selectable Input;
	public string TranslatedText = string.Empty;
}
