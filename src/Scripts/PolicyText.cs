/*
 * Adds the settings manager's policy text to the UI text list at start.
 */
using UnityEngine;

public class PolicyText : MonoBehaviour {
	
	public UITextList textList;
	
	void Start() {
		textList.Add(SettingsManager.Instance.PolicyText);
    }
 
    public void OnSubmit() {
    }
}
