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

	// true switches on the object and every descendant; false switches off the object and its children (a screen and its buttons),
	// leaving deeper parts (labels, stars) as they are: the screens switch their buttons back on one by one and skip those to hide.
	public static void SetAllActive(this GameObject go, bool active){
		go.SetActive(active);
		foreach(Transform child in go.transform){
			if(active){
				child.gameObject.SetAllActive(true);
			}else{
				child.gameObject.SetActive(false);
			}
		}
	}
}
