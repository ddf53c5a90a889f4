/*
 * Adds the legal text from SettingsManager to a text list on start.
 */
using UnityEngine;

public class LegalText : MonoBehaviour {
	public UITextList textList;
	void Start () {
		textList.Add (SettingsManager.Instance.LegalText);
	}

	public void OnSubmit ()
	{
	}
}
