/*
 * Destroys itself unless the game manager or level manager has keys enabled. Otherwise it
 * registers with each child KeyCollision and counts them. Each pickup plays a sound, and the last
 * one plays the unlock sound, starts the tween and disables the collider.
 */
using UnityEngine;

public class Lock : MonoBehaviour {
	
	private KeyCollision [] _keys;
	private int _keysCollected = 0;
	private int _keyCount;
	
	public TweenScale _tween;
	public Collider _coll;
		
	void Start () {
		
		if(GameManager.Instance.keys || LevelMain.Instance.keys){
			_keys = GetComponentsInChildren<KeyCollision>();	
		
			foreach(KeyCollision key in _keys){
				_keyCount++;
				key.RegisterLock(this);
			}
		}else{
			Destroy(gameObject);
		}
	}
	
	public void Reset(){
		
		// _keyCount is left as it is, so the same child keys must all be collected again.
		_keysCollected = 0;
		_tween.ResetToBeginning();
		_tween.enabled = false;
		_coll.enabled = true;
		
		foreach(KeyCollision key in _keys){
				key.Reset();
			}
	}
	
	public void IncreaseKeys(){
		_keysCollected++;
		if( _keysCollected == _keyCount){
			SoundManager.Instance.EventCall("unlock", 0.8f);
			_tween.enabled = true;
			_coll.enabled = false;
		}else{
			SoundManager.Instance.EventCall("keypick", 0.5f);
		}
		
	}
}
