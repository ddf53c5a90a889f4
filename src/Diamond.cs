/*
 * Each Diamond is one gem of a pairs puzzle: it reports collisions to its DiamondRoot, which
 * decides when it shows its assigned color or the neutral one, and it spins faster while still
 * unmatched.
 */
using UnityEngine;

public class Diamond : MonoBehaviour {
	public Color _activeColor;
	private Color _neutral;
	private Renderer render;
	private Transform _childtrans;
	private DiamondRoot _parent;
	public int colorID;
	private bool _active;

	// Use this for initialization
	private void Start () {
		render = GetComponentInChildren<Renderer>();
		render.material.color = Color.cyan;
		_childtrans = GetComponentInChildren<Transform>();
		_neutral = SettingsManager.Instance.neutralColor;
		render.material.color = _neutral;
		_active = true;
	}

	/// <summary>
	/// Called from DiamondRoot's shuffle; Start must have run first, since this uses the renderer
	/// that Start caches.
	/// </summary>
	public void InitMe (DiamondRoot parent) {
		_parent = parent;
		_active = true;
		render.material.color = _neutral;
	}

	public void Done () {
		_active = false;
	}
	
	// Update is called once per frame
	private void Update () {
		
	}

	public void SetColor (Color color, int id) {
		_activeColor = color;
		colorID = id;
	}

	/// <summary>
	/// Ignored once Done has been called; InitMe must already have set the parent.
	/// </summary>
	private void OnCollisionEnter (Collision collision) {
		if (_active) {
			_parent.Hit(colorID, this);
		}
	}

	public void OnHit (bool show) {
		if (show) {
			render.material.color = _activeColor;
		} else {
			render.material.color = _neutral;
		}
	}

	private void FixedUpdate () {
		if (_active) {
			_childtrans.Rotate(new Vector3(0f,1f,0f));
		} else {
			_childtrans.Rotate(new Vector3(0f,0.5f,0f));
		}
	}
}
