/*
 * Runs a pairs-matching puzzle over the Diamond children: it trims them to an even count, gives
 * each pair a distinct random color, and tracks hits until every pair is matched, then plays the
 * unlock tween and disables its collider. Diamonds report collisions to Hit, which reveals and
 * hides them through OnHit. Reset must run after the Diamonds' own Start, which Init arranges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DiamondRoot : MonoBehaviour {
	public Diamond[] _diamonds;
	private int _pairCount;
	private int _pairsFound;
	private int[] _colorIds;
	private Diamond _firstHit;
	private GameObject _lock;
	public TweenScale _tweenScale;
	public Collider _coll;

	private void Start () {
		if (GameManager.Instance.gems || LevelMain.Instance.gems) {
			StartCoroutine("Init");
		} else {
			Destroy(this.gameObject);
		}
		
	}

	private IEnumerator Init () {
		// Waiting one physics step gives each Diamond's Start a chance to cache its renderer
		// before ShuffleDiamonds calls InitMe.
		yield return new WaitForFixedUpdate();
		Reset();
		_lock = GameObject.Find("DiamondLock");
	}

	public void Reset () {
		Debug.Log("Diamonds reset");
		CheckDiamonds();
		_firstHit = null;
		_pairsFound = 0;
		BuildPairs();
		_coll.enabled = true;
		_tweenScale.ResetToBeginning();
		_tweenScale.enabled = false;
	}

	private void CheckDiamonds () {
		_diamonds = GetComponentsInChildren<Diamond>();
		int count = _diamonds.Length;
		// A last gem with no partner is destroyed, so 7 children keep the first 6 and give
		// _pairCount 3.
		if (count % 2 != 0 ) {
			Diamond[] temp = new Diamond[count - 1];
			int i = 0;
			foreach (Diamond d in _diamonds) {
				if (i < temp.Length) {
					temp[i] = _diamonds[i];
					i++;
				} else {
					Destroy(d.gameObject);
				}
			}
			_diamonds = temp;
		}
		_pairCount = _diamonds.Length/2;
	}

	private void BuildPairs () {
		int count = 0;
		int colorsCount = SettingsManager.Instance.colors.Length -1;
		_colorIds = new int[_pairCount];
		for (int i = 0; i < _pairCount; i++) {
			_colorIds[i] = -1;
		}
		int random = -1;

		// Draws color indices at random and keeps only unused ones; colors must hold at least
		// _pairCount entries or this loop never ends.
		while (count != _pairCount) {
			random = UnityEngine.Random.Range(0, colorsCount+1);
			if (Array.IndexOf(_colorIds, random) == -1) {
				//All values differ, include it in the list
				_colorIds[count] = random;
				count++;
			}
		}

		ShuffleDiamonds();
		int j = -1;
		// Consecutive slots of the shuffled array share a color, so each pair lands at random
		// positions.
		foreach (int i in _colorIds) {
			j++;
			Diamond gem = _diamonds[j];
			gem.SetColor(SettingsManager.Instance.colors[i], i);

			j++;
			gem = _diamonds[j];
			gem.SetColor(SettingsManager.Instance.colors[i], i);
		}
	}

	public void Hit (int id, Diamond gem) {
		if (_firstHit == null) {
			//first gem hit in pair
			_firstHit = gem;
			gem.OnHit(true);
			SoundManager.Instance.EventCall("gemhit", 0.8f);
		} else if (_firstHit != gem) {
			if (_firstHit.colorID != gem.colorID) {
				//wrong pair hit revert firstgem
				_firstHit.OnHit(false);
				_firstHit = gem;
				SoundManager.Instance.EventCall("gemhit", 0.8f);
			} else {
				//right pair hit
				gem.Done();
				_firstHit.Done();
				_firstHit = null;
				_pairsFound++;
				SoundManager.Instance.EventCall("harp", 0.8f);
				if (_pairsFound == _pairCount) {
					//Door unlocked
					SoundManager.Instance.EventCall("unlock", 0.8f);
					_tweenScale.enabled = true;
					_coll.enabled = false;
				}
			}
			gem.OnHit(true);
		} else if (gem == _firstHit) {
			//firsthit revealed, reverting.
			_firstHit = null;
			gem.OnHit(false);
			SoundManager.Instance.EventCall("gemhit", 0.8f);
		}
	}

	private void ShuffleDiamonds () {
		int count = _diamonds.Length;
		Diamond[] temp = new Diamond[count];
		int i = 0;
		while (i != count) {
			Diamond gem = _diamonds[UnityEngine.Random.Range(0, count)];
			if (Array.IndexOf(temp, gem) == -1) {
				temp[i] = gem;
				i++;
				gem.InitMe(this);
			}
		}
		_diamonds = temp;
	}
}
