using UnityEngine;

public static class ExtensionMethods
{
	public static void MoveLocalx(this Transform trans, float x){
		Vector3 pos = trans.localPosition;
		pos.x += x;
		trans.localPosition = pos;
	}

	public static void SetLocaly(this Transform trans, float y){
		Vector3 pos = trans.localPosition;
		pos.y = y;
		trans.localPosition = pos;
	}

	public static void SetLocalScale(this Transform trans, Vector3 scale){
		trans.localScale = scale;
	}

	// As NGUI's activate/deactivate: true activates the object and every descendant, false deactivates only the object (descendants go inactive in the hierarchy, their own activeSelf kept).
	public static void SetAllActive(this GameObject go, bool active){
		go.SetActive(active);
		if(active){
			foreach(Transform child in go.transform){
				child.gameObject.SetAllActive(true);
			}
		}
	}
}
