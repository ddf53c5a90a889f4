using UnityEngine;

public class LegalText : MonoBehaviour {
	public UITextList textList;
	void Start () {
		string texter = SettingsManager.Instance.LegalText;
		textList.Add (texter);
	}

	public void OnSubmit ()
	{
	}
}
