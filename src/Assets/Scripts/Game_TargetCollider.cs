/*
 * Any trigger entering the target reports an in-game win to GameManager.
 */
using UnityEngine;

public class Game_TargetCollider : MonoBehaviour
{	
	private void OnTriggerEnter(Collider collider) {
		GameManager.Instance.OnEvent(GameManager.Events.IngameWin);
	}
}
