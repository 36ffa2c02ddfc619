// Plays Unity's part: builds the scene, runs frames and prints what happens.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.FirstPerson;

public static class Program
{
	/// <summary>
	/// Destroys every object left from an earlier call, so each call starts from an empty scene;
	/// the tests call it once per test. It then builds three waypoints under one root, a player far
	/// off at z=500, a neighbour with a trigger collider and a television whose sound is already
	/// playing.
	/// </summary>
	public static (NeighbourMovementsController, Transform, Television) Build()
	{
		// ToArray copies the list first because Destroy removes from Engine.Objects, and changing
		// a List while it is being enumerated throws.
		foreach (var old in Engine.Objects.ToArray()) UnityEngine.Object.Destroy(old);
		// Spans x and z from -20 to 20, so all three waypoints lie inside it. Positions at z=70 or
		// z=500 lie outside it, and NavMeshAgent.CalculatePath returns false for them.
		Engine.Floor = new(-20, -20, 40, 40);
		var root = new GameObject().transform;
		foreach (var (x, z) in new[] { (-10, -10), (10, -10), (0, 10) })
		{
			var waypoint = new GameObject().AddComponent<Waypoint>().transform;
			waypoint.position = new Vector3(x, 0, z);
			waypoint.SetParent(root);
		}
		var player = new GameObject { tag = "Player", layer = LayerMask.NameToLayer("Player") };
		// With the neighbour's trigger radius of 1, a touch is reported once the two centres are
		// closer than 3.5 + 1 = 4.5.
		player.AddComponent<CharacterController>().radius = 3.5f;
		player.AddComponent<FirstPersonController>();
		player.transform.position = new Vector3(0, 0, 500);
		var neighbour = new GameObject();
		neighbour.AddComponent<Animator>();
		neighbour.AddComponent<NavMeshAgent>();
		var trigger = neighbour.AddComponent<Collider>();
		trigger.isTrigger = true;
		trigger.radius = 1;
		var controller = neighbour.AddComponent<NeighbourMovementsController>();
		controller.waypointsRoot = root;
		var television = new GameObject();
		television.AddComponent<AudioSource>().Play();
		return (controller, player.transform, television.AddComponent<Television>());
	}

	static void Main()
	{
		var (n, player, tv) = Build();
		var agent = n.GetComponent<NavMeshAgent>();
		void Say(string what) => Console.WriteLine($"{Time.time:0.00}s {what}: neighbour at {n.transform.position} going to {agent.destination}, speed {agent.speed}");
		foreach (var e in new[] { "spotted_by_neighbor", "lost_player", "player_catched" })
			EventDispatcher.Instance.AddEventHandler(e, _ => Say(e));
		// Places the player once, by default 8 units ahead of the neighbour, optionally dispatches
		// an event, then runs frames of 0.05 s. Because frames is decremented before the check, a
		// 40-frame run prints after frames 20 and 40, and a 10-frame run prints only after its
		// last frame.
		void Run(string what, int frames, Vector3? at = null, string dispatch = null)
		{
			Console.WriteLine(what);
			player.position = at ?? n.transform.position + n.transform.forward * 8;
			if (dispatch != null) EventDispatcher.Instance.Dispatch(dispatch);
			while (frames-- > 0)
			{
				Engine.Frame(.05f);
				if (frames % 20 == 0) Say(n.IsRunning ? "running" : "walking");
			}
		}
		var away = new Vector3(0, 0, 500);
		Run("The player is away.", 200, away);
		Run("The player steps into sight.", 10);
		Run("The player runs out of range.", 40, away);
		Run("The player steps into sight.", 10);
		Run("The player hides in the wardrobe.", 40, new Vector3(0, 0, 70), "neighbor_in_wordrobe");
		Run("The player steps into sight and stands still.", 60);
		Console.WriteLine($"Caught {Vector3.Distance(n.transform.position, player.position):0.0} away; player controls enabled: " +
			$"{player.GetComponent<CharacterController>().enabled}, {player.GetComponent<FirstPersonController>().enabled}");
		n.Reset();
		Run("Reset.", 20, player.position);
		for (var i = 0; i < 2; i++)
		{
			tv.Use();
			Console.WriteLine($"Television used: sound playing {tv.GetComponent<AudioSource>().isPlaying}");
		}
	}
}
