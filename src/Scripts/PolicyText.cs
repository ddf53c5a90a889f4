using UnityEngine;

public class PolicyText : MonoBehaviour {
	
	public UITextList textList;
	
	void Start() {
		string t_Text = SettingsManager.Instance.PolicyText;
		
		textList.Add(t_Text);
    }
 
    public void OnSubmit() {
    }
}
