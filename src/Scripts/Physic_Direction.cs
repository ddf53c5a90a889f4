/*
 * Tilts this object with the mouse once its on-screen Click button is pressed, and points world
 * gravity along the object's tilted up axis. Update turns the mouse position into offsets, and
 * FixedUpdate turns those into angles and gravity.
 */
using UnityEngine;

public class Physic_Direction : MonoBehaviour {
	
	bool _running = false;
	
	public Transform _myTrans;	
	public Vector3 _myBaseRotation;	
	public Vector3 _myEulers;	
	
	public Vector3 _mousePos;
	private float _height;
	private float _width;
	
	/// <summary>
	/// Read once when the component is created, so later changes made in FixedUpdate never feed
	/// back into it.
	/// </summary>
	private Vector3 _base_Gravity = Physics.gravity;
	
	public float _xOff;
	public float _yOff;
	
	public Vector2 _startMousePos;
		
	// Use this for initialization
	void Start () {
		_height = Screen.height;
		_width = Screen.width;
		
		_myTrans = transform;
		
		_myBaseRotation = _myTrans.eulerAngles;	
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(_running){
			
			_mousePos= Input.mousePosition;
			
			// The drag distance as a fraction of screen size, minus 0.5. With no drag this gives
			// -0.5.
			_xOff = -0.5f+ (_mousePos.x - _startMousePos.x)/_width;
			_yOff =	-0.5f+ (_mousePos.y - _startMousePos.y)/_height;

		}
	}
	
	void FixedUpdate(){
		
		Vector3 tEulers = _myTrans.eulerAngles;
		
		// 30 degrees per unit of offset, so an offset of -0.5 adds 15 degrees.
		tEulers.x = _myBaseRotation.x + 30f * -_xOff;
		tEulers.z = _myBaseRotation.z + 30f * -_yOff;
		
		_myTrans.eulerAngles = tEulers;
			
		Physics.gravity = ( _myTrans.up * _base_Gravity.y * 2f);
		
	}
	
    private void OnGUI() {
        if (!_running && GUI.Button(new Rect(290, 295, 40, 30), "Click")) {
        	_running = true;
		}
    }
	
	private void _lockMouse(){
		Screen.lockCursor = true;
		_mousePos= Input.mousePosition;
		_startMousePos.x = _mousePos.x;
		_startMousePos.y = _mousePos.y;
	}	
}
