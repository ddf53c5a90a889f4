/*
 * Each button's function decides what a tap does: open a level (or preview it while it is locked),
 * play a rewarded video for its reward, continue to the next level, or pause. A level counts as
 * open when its stored stars are zero or more, or when Unlimited is 1; so -1 stars locks it. The
 * UpdateGUI message greys out locked level buttons.
 */
using UnityEngine;

// The script the game's NGUI buttons carry where GUIRoot leaves the tap to "button control": NGUI sends OnClick to the tapped button.
public class ButtonControl : MonoBehaviour {
	public enum Functions { Level, Video, Continue, Pause };

	public Functions function;
	public int level;
	public string reward = string.Empty;

	void OnClick() {
		GUIRoot.Instance.NGUIPressed = true;
		switch (function) {
		case Functions.Level:
			if (LevelOpen()) {
				GUIRoot.Instance.NewLevel(level);
			} else {
				GUIRoot.Instance.OpenPreview(level);
			}
			break;
		case Functions.Video:
			GUIRoot.Instance.rewardedTarget = reward;
			GUIRoot.Instance.TriggerEvent("PlayRewardedVideo");
			break;
		case Functions.Continue:
			GUIRoot.Instance.ContinueNextLevel(GameManager.CurrentLevel + 1);
			break;
		case Functions.Pause:
			GameManager.Instance.OnEvent(GameManager.Events.Pause);
			GUIRoot.Instance.TriggerEvent("ingamepause", -1);
			break;
		}
	}

	bool LevelOpen() {
		return GameData.Instance.LevelStars[level] >= 0 || GameData.Instance.Unlimited == 1;
	}

	void UpdateGUI() {
		OpenButton();
	}

	void OpenButton() {
		if (function == Functions.Level) {
			GetComponent<UIButton>().SetState(LevelOpen() ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}
	}
}
