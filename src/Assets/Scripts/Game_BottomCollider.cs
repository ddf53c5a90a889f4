/*
 * Any trigger entering the bottom collider reports an in-game fail to GameManager.
 */
using UnityEngine;

public class Game_BottomCollider : MonoBehaviour
{
	private void OnTriggerEnter(Collider collider) {
		GameManager.Instance.OnEvent(GameManager.Events.IngameFail);
	}
}
