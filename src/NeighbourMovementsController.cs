/*
 * Drives a NavMesh agent that patrols randomly chosen reachable waypoints and runs after the
 * player once spotted. Update calls UpdateTarget whenever the agent arrives, and also every 0.1 s
 * while the player counts as near. UpdateTarget switches between walking patrol and running chase,
 * dispatching "spotted_by_neighbor" or "lost_player" on each switch. A Player-layer trigger stops
 * the agent, turns both characters toward each other, freezes the player and dispatches
 * "player_catched".
 */
using UnityEngine;
using System.Collections;

public class NeighbourMovementsController : MonoBehaviour, IEventListener {
	public Transform waypointsRoot;
	public float maxDistanceToTriggerOnPlayer = 100;
	public float WalkSpeed = 3.5f;
	public float RunSpeed = 5f;

	public bool isPlayerNear;
	private UnityEngine.AI.NavMeshAgent _agent;
	private Animator _anim;
	private Transform _player;
	/// <summary>
	/// Seconds since UpdateTarget last ran; UpdateTarget resets it to zero.
	/// </summary>
	private float _lastUpdate;
	public bool IsRunning;

	/// <summary>
	/// Scales the rotation slerp parameter: at 1.0 a turn completes in about one second.
	/// </summary>
	private float _speedOfRotation = 1.0f;

	private System.Collections.Generic.List<Waypoint> _waypoints = new System.Collections.Generic.List<Waypoint>();

	void Start () {
		// Needs an object tagged Player in the scene before Start runs.
		_player = GameObject.FindGameObjectWithTag("Player").transform;
		_anim = GetComponent<Animator> ();
		_agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

		foreach (var waypoint in waypointsRoot.GetComponentsInChildren<Waypoint>()) { 
			_waypoints.Add (waypoint);
		}
		AddEventHandlers ();
	}

	void OnDestroy(){
		RemoveEventHandlers ();
	}

	public void AddEventHandlers(){
		EventDispatcher.Instance.AddEventHandler ("neighbor_in_wordrobe", OnPlayerInWardrobe);
	}

	public void RemoveEventHandlers(){
		EventDispatcher.Instance.RemoveEventHandler ("neighbor_in_wordrobe", OnPlayerInWardrobe);
	}

	/// <summary>
	/// Hiding ends an active chase and switches back to walking, then picks a patrol waypoint
	/// straight away.
	/// </summary>
	private void OnPlayerInWardrobe(System.EventArgs args){
		if (IsRunning) {
			_agent.speed = WalkSpeed;
			_anim.SetBool ("Running", false);
			IsRunning = false;
			EventDispatcher.Instance.Dispatch ("lost_player");
			UpdateTarget ();
		}
	}

	void Update () {
		_lastUpdate += Time.deltaTime;
		
		UpdateAnimator ();

		float minDeltaUpdate = .1f;
		// While the player is near, the target is refreshed every 0.1 s so the chase follows a
		// moving player. Otherwise it changes only when the agent has a finite remaining distance
		// within its stopping distance, that is, when it has arrived.
		if ((_lastUpdate > minDeltaUpdate && IsPlayerNear())
			|| _agent.remainingDistance != Mathf.Infinity && _agent.remainingDistance <= _agent.stoppingDistance ) {
			UpdateTarget ();
		}
	}

	void UpdateAnimator(){
		_anim.SetFloat("Speed", _agent.velocity.magnitude);
	}

	void UpdateTarget(){
		_lastUpdate = 0;
		// Three cases: player not near means patrol, near and reachable means chase, near but
		// unreachable ends any chase.
		if (!IsPlayerNear()) {
			Waypoint nextWaypoint = GetRandomWaypoint ();
			_agent.destination = nextWaypoint.transform.position;

			if (IsRunning) {
				_agent.speed = WalkSpeed;
				_anim.SetBool ("Running", false);
				IsRunning = false;
				EventDispatcher.Instance.Dispatch ("lost_player");
			}
		} else if (CanReach (_player.transform.position)) {
			_agent.destination = _player.transform.position;

			if (!IsRunning){
				_agent.destination = _player.transform.position;
				_agent.speed = RunSpeed;
				_anim.SetBool ("Running", true);
				IsRunning = true;
				EventDispatcher.Instance.Dispatch ("spotted_by_neighbor");
			}
		} else if (IsRunning) {
			_agent.speed = WalkSpeed;
			_anim.SetBool ("Running", false);
			IsRunning = false;
			EventDispatcher.Instance.Dispatch ("lost_player");
		}
	}

	/// <summary>
	/// Retries random picks until one has a computable path; never returns if no waypoint is
	/// reachable.
	/// </summary>
	Waypoint GetRandomWaypoint(){
		Waypoint waypoint;
		while (true) {
			waypoint = _waypoints [UnityEngine.Random.Range (0, _waypoints.Count)];
			bool valid = _agent.CalculatePath (waypoint.transform.position, 
			                                   new UnityEngine.AI.NavMeshPath ());
			if (valid)
				break;
		}
		return waypoint;
	}

	bool CanReach(Vector3 position){
		return _agent.CalculatePath(position,new UnityEngine.AI.NavMeshPath ());
	}

	bool IsPlayerNear(){
		// Once running, sight is not rechecked, so only distance can end a chase. Before that, a
		// ray cast from 3 units up along the facing direction must hit a Player-tagged object
		// within 50 units.
		bool isNear = Vector3.Distance (transform.position, _player.position) < maxDistanceToTriggerOnPlayer;

		bool visiblePlayer = false;
		RaycastHit hit;
		if (isNear && !IsRunning && Physics.Raycast (transform.position + Vector3.up*3f, transform.forward, out hit, 50f, LayerMask.GetMask("Default", "Player"), QueryTriggerInteraction.Collide)) {
			visiblePlayer = hit.transform.tag == "Player";
		} 

		return isNear && (visiblePlayer || IsRunning);
	}

	float DistanceToPlayer(){
		return Vector3.Distance (transform.position, _player.position);
	}

	// trigger attack
	void OnTriggerEnter(Collider collider)
	{

		if (collider.gameObject.layer == LayerMask.NameToLayer ("Player")) {
			CatchPlayer();
		}
	}

	void CatchPlayer()
	{
		_agent.Stop ();
		_anim.SetBool ("Running", false);
		StartCoroutine(RotateTowards(_player, transform ));
		StartCoroutine(RotateTowards(transform, _player ));
		// Horizontal offset that places the neighbour 4 units from the player on its current side,
		// e.g. neighbour (10,0,0) and player (0,0,0) give target (4,0,0).
		Vector3 offset = transform.position - _player.position;
		offset.y = 0;
		StartCoroutine(MoveTowards(transform, _player.position + offset.normalized*4f ));

		// Disabling both controllers freezes player movement and input.
		_player.GetComponent<CharacterController> ().enabled = false;
		_player.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = false;

		EventDispatcher.Instance.Dispatch ("player_catched");
	}

	/// <summary>
	/// Undoes the Stop issued in CatchPlayer.
	/// </summary>
	public void Reset()
	{
		_agent.Resume();
	}

	/// <summary>
	/// Turns only around the vertical axis because y is zeroed; the final assignment lands exactly
	/// on the target rotation.
	/// </summary>
	IEnumerator RotateTowards(Transform obj, Transform target) {
		Vector3 lookPos = target.position - obj.position;
		lookPos.y = 0;
		var rotation = Quaternion.LookRotation(lookPos);
		float t = 0f;
		do
		{
			obj.rotation = Quaternion.Slerp(obj.rotation, rotation, t);
			t += Time.deltaTime * _speedOfRotation;
			yield return new WaitForEndOfFrame();
		}
		while (t < 1f);

		obj.rotation = rotation;
	}

	IEnumerator MoveTowards(Transform obj, Vector3 position) {
		float t = 0f;
		do
		{
			// Slerps from the already moved position each frame, so the approach speeds up; after
			// about one second it snaps to the target.
			obj.position = Vector3.Slerp(obj.position, position, t);
			t += Time.deltaTime * 1f;
			yield return new WaitForEndOfFrame();
		}
		while (t < 1f);

		obj.position = position;
	}
}
