/*
 * Drives a single level. LevelInit builds the ball, start ring, shadow and optional glow, lock,
 * bolt and gem handlers, and loads per-difficulty tuning through UpdateDifficulty. LevelRun calls
 * LevelPrepare to reset the ball to its start or last checkpoint and start play. After that,
 * FixedUpdate moves the ball each physics step from accelerometer tilt or joystick input, while
 * Update keeps the shadow, glow and sinking start ring in step. Collider scripts and GameManager
 * call in through the lazily found Instance to report ice, holes, bolts, checkpoints, failure and
 * winning. Nothing moves until LevelInit has set _initialised and LevelRun has set _running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelMain : MonoBehaviour
{
	public string myName = "LevelMain";
	/// <summary>
	/// Returns the internal dictionary itself, so callers can change its contents.
	/// </summary>
	public Dictionary<int, GameObject> MainObjects { get { return _mainObjects; } }

	private static LevelMain _instance;

	/// <summary>
	/// Found with FindObjectOfType on first use and cached; it stays null if no LevelMain is in the
	/// scene, and later calls search again.
	/// </summary>
	public static LevelMain Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(LevelMain)) as LevelMain;
			}
			return _instance;
		}
	}

	private Rigidbody _kugel;
	private Transform _kugelTransform;
	private Vector3 _initPos;
	private Vector3 _lastPos;
	private bool _initialised = false;
	private Dictionary<int, GameObject> _mainObjects = new Dictionary<int, GameObject>();
	
	public float kugelVelocity = 0;
	
	public GameObject _kugelPrefab;
	public GameObject _shadowPrefab;

	/// <summary>
	/// Ground colliders that DeactivateGravity switches off so the ball can drop through, and that
	/// LevelPrepare switches on again.
	/// </summary>
	public Collider[] _myGrounds;
	/// <summary>
	/// Set by a hole trigger when it enables its own collider; LevelPrepare disables that collider
	/// and clears this field.
	/// </summary>
	public Collider ResetCollider;

	private Rigidbody _startRing;
	private bool _startRingMoving = false;
	
	private GameObject _shadow;
	private Transform _shadowTransform;
	private Transform _glowTransform;
	public Material lightMat;
	
	public GameManager.LevelTestModes currentTestMode;
	
	public Transform _physicsTransform;
	private bool _running;
	

	private Vector3 _base_Gravity;
	/// <summary>
	/// Per-difficulty tables indexed by GameManager.Difficulty (0 to 2) and filled in LevelInit;
	/// the scalar field beside each one holds the value UpdateDifficulty picks from it.
	/// </summary>
	private float[] _maxVels = new float[3];
	private float _maxVel = 6;
	private Vector3[] _base_gravities = new Vector3[3];
	private float _proportional;
	private float[] _proportionals = new float[3];
	private float _acc;
	private float[] _accs = new float[3];
	private float _clamp;
	private float[] _clamps = new float[3];
	private float _rbFriction;
	private float[] _friction = new float[3];

	public Transform _myTrans;
	public Vector3 _myBaseRotation;
	public Vector3 _myEulers;
	private float _lowPassFilterFactor;
	public Vector3 _mousePos;
	private float _height,_width;
	public float _xOff,_yOff;
	private float _accelerometerUpdateInterval = 1.0f / 60.0f;
	private float _lowPassKernelWidthInSeconds = 0.1f;
	private Vector3 _lowPassValue = Vector3.zero;

	private Vector2 _joyAxis = Vector2.zero;
	private float _joyAcc;
	private float[] _joySpeeds = new float[3];
	/// <summary>
	/// While the stick is held, joystick speed moves by _accDelta each physics step; after release
	/// it is multiplied by this factor each step.
	/// </summary>
	private float _joyDecc = 0.965f;
	private float _accDelta = 0.05f;
	
	public Vector2 _startMousePos;
	

	public float backGroundScale = 1;
	
	private int _difficulty;
	
	/// <summary>
	/// Checkpoint position; Vector3.zero means none, so LevelPrepare ignores a checkpoint placed
	/// exactly at the origin.
	/// </summary>
	private Vector3 _lastGoodPosition;
	public Vector3 LastGoodPosition { get { return _lastGoodPosition; } set { _lastGoodPosition = value; } }
	
	private bool _onIce;
	/// <summary>
	/// Velocity captured on the last non-ice physics step and reapplied every step while on ice, so
	/// the ball slides on with no steering.
	/// </summary>
	private Vector3 _storedVel;
	
	public bool flashLight;

	public bool keys;
	private float _maxAngle = 45;
	private GameObject _keyRoot;
	private Lock[] _locks;
	
	public bool bolts;
	private BoltRoot _boltRoot;
	
	public bool gems;
	public DiamondRoot _diamondRoot;
	private Vector3 _deviceGravity;
	
	private Vector2 _joySpeed = Vector2.zero;

	// Use this for initialization
	void Start()
	{
		// With the interval and kernel width above, this comes to (1/60) / 0.1, about 0.167.
		_lowPassFilterFactor = _accelerometerUpdateInterval / _lowPassKernelWidthInSeconds; // tweakable
		// Seeds the filtered value with the current reading rather than zero.
		_lowPassValue = Input.acceleration;
	}
	
	void Awake() {
		// Without a Main object the level scene was opened on its own, so time is paused,
		// LoadedFromLevel is set for GameManager.Init, and SceneManager loads from the level with
		// the chosen test mode.
		Main main = FindObjectOfType(typeof(Main)) as Main;
		if(main == null) {
			TimeManager.TimePaused(true);
			GameManager.LoadedFromLevel = true;
			SceneManager.Instance.LoadFromLevel(currentTestMode);
		}
		// The camera is reparented under this object; Find returns null and this line throws if no
		// GameCamera exists.
		GameObject ob = GameObject.Find("GameCamera");
		ob.transform.parent = this.transform;
	}
	
	public void LevelInit()
	{
		Debug.Log("LevelMain LevelInit()");
		// Clears any checkpoint left from a previous run.
		_lastGoodPosition = Vector3.zero;
		_height = Screen.height;
		_width = Screen.width;
		_myTrans = _physicsTransform;
		
		_myBaseRotation = this._myTrans.eulerAngles;
		_base_gravities[0] = new Vector3(0, -18, 0);
		_base_gravities[1] = new Vector3(0, -18, 0);
		_base_gravities[2] = new Vector3(0, -18, 0);
		
		_proportionals = new float[3];
		_proportionals[0] = 4;
		_proportionals[1] = 2.5f;
		_proportionals[2] = 1.5f;
		
		_maxVels[0] = 2.8f;
		_maxVels[1] = 3.6f;
		_maxVels[2] = 4.5f;
		_accs[0] = 200;
		_accs[1] = 260;
		_accs[2] = 320;
		_clamps[0] = 0.6f;
		_clamps[1] = 0.4f;
		_clamps[2] = 0.4f;
		_friction[0] = 0.5f;
		_friction[1] = 0.3f;
		_friction[2] = 0.1f;
		
		_joySpeeds[0] = 2.5f;
		_joySpeeds[1] = 3.0f;
		_joySpeeds[2] = 3.5f;
		
		// Must run before the ball is created, so that _rbFriction already holds this difficulty's
		// friction when it is applied to the ball's collider below.
		UpdateDifficulty();
		
		
		// The placeholder ball is found before the new instance is named kugel, so Find cannot
		// return the copy; the copy takes the placeholder's parent and position, and then the
		// placeholder is destroyed.
		GameObject startKugel = GameObject.Find("kugel");
		
		GameObject kugel = Instantiate(_kugelPrefab) as GameObject;
		kugel.name = "kugel";
		GameObject physics = startKugel.transform.parent.gameObject;
		kugel.transform.parent = physics.transform;
		kugel.transform.position = startKugel.transform.position;
		
		_kugelTransform = kugel.transform;
		
		// create start ring //
		_startRingMoving = false;
		// The start ring is placed on the ball and sinks in Update once LevelRun sets
		// _startRingMoving.
		var prefab = Resources.Load("StartRing", typeof(GameObject));
		GameObject ring = Instantiate(prefab) as GameObject;
		ring.transform.parent = physics.transform;
		ring.transform.position = kugel.transform.position;
		_startRing = ring.GetComponent<Rigidbody>();
		
		// Stops the ring's mesh collider from colliding with the Bottom box collider while it
		// sinks.
		Physics.IgnoreCollision(GameObject.Find("Bottom").GetComponent<BoxCollider>().collider, ring.GetComponentInChildren<MeshCollider>().collider);
		
		Destroy(startKugel);
		
		_kugel = kugel.GetComponentInChildren<Rigidbody>();
		_kugel.GetComponentInParent<Collider>().material.dynamicFriction = this._rbFriction;
		// The ball's spawn point, used by every LevelPrepare that does not resume from a
		// checkpoint.
		_initPos = _kugel.position;
		_lastPos = _initPos;
		
		_shadow = Instantiate(_shadowPrefab) as GameObject;
		_shadow.transform.parent = physics.transform;
		_shadowTransform = _shadow.transform;
		
		// Either GameManager's level-data flag or this object's own flag turns on the glow, which
		// is held at height 1.4 above the ball.
		if(GameManager.Instance.flashLight || flashLight) {
			GameObject glow = Instantiate(Resources.Load("circle")) as GameObject;
			glow.transform.parent = physics.transform;
			_glowTransform = glow.transform;
			_glowTransform.position = _initPos;
			Vector3 pos = _initPos;
			pos.y = 1.4f;
			_glowTransform.position = pos;
		}
		// keyRoot must exist whenever keys are on; its Lock children are reset on every fresh
		// start.
		if(GameManager.Instance.keys || keys) {
			_keyRoot = GameObject.Find("keyRoot");
			_locks = _keyRoot.GetComponentsInChildren<Lock>();
		}
		GUIRoot.Instance.ChangeBackGroundScale(this.backGroundScale);

		if(bolts) {
			_boltRoot = GetComponentInChildren<BoltRoot>();
		}

		if(gems) {
			_diamondRoot = GetComponentInChildren<DiamondRoot>();
		}

		// Calls Init on every component of this object and its children; components without an
		// Init method are skipped.
		BroadcastMessage("Init",SendMessageOptions.DontRequireReceiver);

		// Set last, so Update and FixedUpdate do nothing until setup has finished.
		_initialised = true;
	}
	
	/// <summary>
	/// Copies the current difficulty's tuning into the working fields; an index outside 0 to 2
	/// throws. It is called from LevelInit and whenever GameManager.Difficulty changes, so an
	/// existing ball's friction is updated too.
	/// </summary>
	public void UpdateDifficulty() {
		_difficulty = GameManager.Instance.Difficulty;
		
		_base_Gravity = _base_gravities[_difficulty];
		_proportional = _proportionals[_difficulty];
		_maxVel = _maxVels[_difficulty];
		_acc = _accs[_difficulty];
		_clamp = _clamps[_difficulty];
		_rbFriction = _friction[_difficulty];
		_joyAcc = _joySpeeds[_difficulty];
		
		if(_kugel) {
			_kugel.GetComponentInParent<Collider>().material.dynamicFriction = _rbFriction;
		}
	}
	
	/// <summary>
	/// Puts the level back into its start condition. With fromCheckpoint the ball spawns at the
	/// last checkpoint if one is set, and collected gems and opened locks are kept; bolts are reset
	/// either way.
	/// </summary>
	public void LevelPrepare(bool fromCheckpoint) {
		
		Physics.gravity = _base_Gravity;
		this._myTrans.eulerAngles = _myBaseRotation;
		
		_kugel.position = _initPos;
		if(this._lastGoodPosition != Vector3.zero && fromCheckpoint) {
			_kugel.position = this._lastGoodPosition;
		}
		
		_lastPos = _initPos;
		
		ResetStartRing(_kugel.position);
		
		_onIce = false;
		
		_kugel.velocity = new Vector3(0,0,0);
		// Lets child components restart their own behaviour; receivers are optional.
		BroadcastMessage("Run",SendMessageOptions.DontRequireReceiver);

		TimeManager.TimePaused(false);
		
		// Undoes DeactivateGravity after the ball has fallen into a hole.
		if(_myGrounds != null) {
			foreach(Collider groundCollider in _myGrounds) {
				groundCollider.enabled = true;
			}
		}
		if(ResetCollider) {
			ResetCollider.enabled = false;
			ResetCollider = null;
		}
		if(_boltRoot) {
			
			_boltRoot.Reset();
		}
		if(_diamondRoot && !fromCheckpoint) {
			_diamondRoot.Reset();
		}
		if(_locks != null && !fromCheckpoint) { 
			ResetLocks();
		}
	}
	
	/// <summary>
	/// The flags are set before LevelPrepare. Update is then called once directly, so device tilt
	/// is read and the shadow placed before the next frame.
	/// </summary>
	public void LevelRun(bool fromCheckPoint) {
		_running = true;
		_startRingMoving = true;
		LevelPrepare(fromCheckPoint);
		Update();
	}
	
	// Update is called once per frame
	void Update()
	{
		if(_initialised) {
			if(_running) {
				_deviceGravity = Input.acceleration;
				// Readings longer than 1 are scaled to length 1; shorter ones keep their size, so
				// the amount of tilt still matters.
				if (_deviceGravity.sqrMagnitude > 1) {
					_deviceGravity.Normalize ();
				}
			}
			// The shadow follows the ball 0.1 below it, even while the level is not running.
			Vector3 shadowPos = _kugelTransform.position;
			shadowPos.y -= 0.1f;
			_shadowTransform.position = shadowPos;
			if(GameManager.Instance.flashLight || flashLight) {
				if(_running) {
					shadowPos.y = 1.4f;
					_glowTransform.position = shadowPos;
				}
			}

			// The ring sinks 0.008 per frame; once it reaches -0.1 it is dropped to -2 and stops.
			// While it moves, DelayStartTime keeps pushing the level timer's start forward, so
			// timing begins only after the ring has sunk.
			if(_startRingMoving) {
				Vector3 pos = _startRing.position;
				pos.y -= 0.008f;
				if(pos.y <= -0.1) {
					_startRingMoving = false;
					pos.y = -2;
				}
				_startRing.position = pos;
				GameManager.Instance.DelayStartTime();
			}
		}
	}
	
	private void FixedUpdate()
	{
		if(_initialised && _running) {
			
			Vector3 force;
			
			// Tilt control: device y tilt pushes along x with the sign inverted and device x tilt
			// pushes along z, each clamped to _clamp and scaled by _acc. On difficulty 0 a y
			// reading of -0.3 gives force.x = -0.3 * -200 = 60, and a reading of -0.9 is clamped
			// to -0.6, giving 120.
			if(!GUIRoot.Instance.joyEnabled) {
				if(!_onIce) {
					force = new Vector3();
					force.x = Mathf.Clamp (_deviceGravity.y, -_clamp, _clamp) * -_acc;
					force.z = Mathf.Clamp (_deviceGravity.x, -_clamp, _clamp) * _acc;
					
					float velX = _kugel.velocity.x;
					float velZ = _kugel.velocity.z;
					// At or past _maxVel, only the push that would add more speed in that
					// direction is dropped; pushes the other way still apply.
					if((velX >= _maxVel && _deviceGravity.y < 0) || (velX <= -_maxVel && _deviceGravity.y > 0)) {
						force.x = 0;
					}
					
					if((velZ >= _maxVel && _deviceGravity.x > 0) || (velZ <= -_maxVel && _deviceGravity.x < 0)) {
						force.z = 0;
					}
					_storedVel = _kugel.velocity;
					_kugel.AddForce(force);
				} else {
					_kugel.velocity = _storedVel;
				}
			} else {
				// Joystick control sets the velocity directly and keeps the current vertical
				// velocity, so gravity still acts.
				if(!_onIce) {
					force = new Vector3();
					force.y = _kugel.velocity.y;
					
					// Speed moves toward the stick value by _accDelta per step and never past it:
					// from 0 with the stick at 0.5 it reaches 0.5 after ten steps. After release
					// it decays by a factor of 0.965 each step.
					if(_joyAxis.y != 0) {
						_joySpeed.x = _joyAxis.y > 0 ? Mathf.Min(_joySpeed.x + _accDelta, _joyAxis.y) : Mathf.Max (_joySpeed.x - _accDelta, _joyAxis.y);
					} else {
						_joySpeed.x *= _joyDecc;
					}
					if(_joyAxis.x != 0) {
						_joySpeed.y =  _joyAxis.x > 0 ? Mathf.Min(_joySpeed.y + _accDelta, _joyAxis.x) : Mathf.Max (_joySpeed.y - _accDelta, _joyAxis.x);
					} else {
						_joySpeed.y *= _joyDecc;
					}
					
					// On difficulty 0 a speed of 0.5 gives a velocity of -0.5 * 2.5 = -1.25 on x.
					force.x = -_joySpeed.x * _joyAcc;
					force.z =  _joySpeed.y * _joyAcc;
					_storedVel = force;
				} else {
					// On ice the last joystick velocity, including its vertical part, is
					// reapplied.
					force = _storedVel;
				}
				_kugel.velocity = force;
				_lastPos = _kugel.position;
			}
		}
	}
	
	public void OnIce(bool onIce) {
		_onIce = onIce;
	}
	
	/// <summary>
	/// Called on a hole hit. Input stops, horizontal velocity is cut to a tenth, so (3, 0, -2)
	/// becomes (0.3, 0, -0.2), and the ground colliders are switched off so the ball drops through.
	/// </summary>
	public void DeactivateGravity() {
		Debug.Log(" #### hole ");
		_running = false;
		OnIce(false);
		Vector3 vel = _kugel.velocity;
		vel.x *= 0.1f;
		vel.z *= 0.1f;
		_kugel.velocity = vel;
		Physics.gravity = _base_Gravity;
		
		SoundManager.Instance.PlayerMove(0);
		
		if(_myGrounds != null) {
			foreach(Collider groundCollider in _myGrounds) {
				groundCollider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Freezes the ball and reports the fail after 1.8 seconds through IngameFailRoutine, which is
	/// started by name.
	/// </summary>
	public void BoltHit() {
		_running = false;
		_kugel.velocity = Vector3.zero;
		SoundManager.Instance.PlayerMove(0);
		SoundManager.Instance.EventCall("boltBrizzle",1.5f);
		_kugel.Sleep();
		
		StartCoroutine("IngameFailRoutine");
	}
	
	/// <summary>
	/// Moves only the position; the ball keeps its velocity.
	/// </summary>
	public void Teleport(Transform trans) {
		_kugel.position = trans.position;
	}
	
	private void ResetLocks() {
		foreach(Lock l in _locks) {
			l.Reset();
		}
	}
	
	IEnumerator IngameFailRoutine()
	{
		yield return new WaitForSeconds(1.8f);
		GameManager.Instance.OnEvent(GameManager.Events.IngameFail);
	}
	
	public void JoystickMove(MovingJoystick move) {
		_joyAxis = move.joystickAxis;
	}
	
	public void JoystickMoveEnd() {
		_joyAxis = Vector2.zero;
	}
	
	/// <summary>
	/// Stops input and moves the ball far below the level, to y -50.
	/// </summary>
	public void Fail() {
		_running = false;
		_kugel.position = new Vector3(0, -50, 0);
	}
	
	private void ResetStartRing(Vector3 pos) {
		_startRing.position = pos;
	}
	
	public void Continue() {
	}
	
	public void Win() {
		_running = false;
	}
	
	private void _lockMouse() {
		Screen.lockCursor = true;
		_mousePos = Input.mousePosition;
		_startMousePos.x = _mousePos.x;
		_startMousePos.y = _mousePos.y;
	}
	
	public void Kill() {
	}
}
