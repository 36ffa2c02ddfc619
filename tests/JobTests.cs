/*
 * Xunit builds a fresh scene for each test through Program.Build, records the three neighbour
 * events in the order they are dispatched and advances frames of 0.05 s. The tests check
 * patrolling, spotting, chasing, losing the player, catching, resetting, the television and
 * dispatch. Handlers registered by earlier test instances stay on the shared EventDispatcher but
 * append only to their own lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

public class JobTests
{
	NeighbourMovementsController n;
	Transform player;
	Television tv;
	List<string> events = new();
	NavMeshAgent Agent => n.GetComponent<NavMeshAgent>();
	/// <summary>
	/// Reads the Running parameter as a float, which works because the Animator here stores a
	/// SetBool value as 1 or 0.
	/// </summary>
	bool Running => n.GetComponent<Animator>().GetFloat("Running") == 1;

	public JobTests()
	{
		(n, player, tv) = Program.Build();
		foreach (var e in new[] { "spotted_by_neighbor", "lost_player", "player_catched" })
			EventDispatcher.Instance.AddEventHandler(e, _ => events.Add(e));
	}

	void Run(int frames)
	{
		while (frames-- > 0) Engine.Frame(.05f);
	}

	/// <summary>
	/// Runs two frames first so Start and Update have already run. It then places the player 8
	/// units along the neighbour's forward and runs three more frames.
	/// </summary>
	void Spot()
	{
		Run(2);
		player.position = n.transform.position + n.transform.forward * 8;
		Run(3);
	}

	[Fact]
	public void Patrol()
	{
		Run(1);
		var first = Agent.destination;
		Run(100);
		Assert.NotEqual(first, Agent.destination);
		Assert.Contains(n.waypointsRoot.GetComponentsInChildren<Waypoint>(), w => w.transform.position.Equals(Agent.destination));
		Assert.Equal(n.WalkSpeed, Agent.velocity.magnitude, 3);
		Assert.Equal(n.WalkSpeed, n.GetComponent<Animator>().GetFloat("Speed"), 3);
	}

	[Fact]
	public void SpotAndChase()
	{
		Spot();
		player.position += n.transform.forward;
		var distance = Vector3.Distance(n.transform.position, player.position);
		Run(3);
		Assert.Equal(new[] { "spotted_by_neighbor" }, events);
		Assert.True(n.IsRunning && Running && Agent.speed == n.RunSpeed);
		Assert.Equal(player.position, Agent.destination);
		Assert.True(Vector3.Distance(n.transform.position, player.position) < distance);
	}

	// wardrobe; out of range; off the nav mesh
	[Theory, InlineData(500, 0, true), InlineData(500, 40, false), InlineData(30, 3, false)]
	public void LoseAndWardrobe(int z, int frames, bool wardrobe)
	{
		// The wardrobe event dispatched before any spotting must raise no event. In the theory
		// cases, z=30 lies outside the floor's -20 to 20 range, and z=500 with 40 frames leaves
		// the player far away for two seconds.
		Run(2);
		EventDispatcher.Instance.Dispatch("neighbor_in_wordrobe");
		Assert.Empty(events);
		Spot();
		player.position = new Vector3(0, 0, z);
		if (wardrobe) EventDispatcher.Instance.Dispatch("neighbor_in_wordrobe");
		Run(frames);
		Assert.Equal(new[] { "spotted_by_neighbor", "lost_player" }, events);
		Assert.False(n.IsRunning || Running);
		Assert.Equal(n.WalkSpeed, Agent.speed);
	}

	[Fact]
	public void Catch()
	{
		Spot();
		Run(40);
		Assert.Equal(new[] { "spotted_by_neighbor", "player_catched" }, events);
		Assert.False(Running || player.GetComponent<CharacterController>().enabled || player.GetComponent<FirstPersonController>().enabled);
		// Trigger contact begins below 3.5 + 1 = 4.5 apart, and the test expects the neighbour to
		// end 4 units from the player, checked to three decimals.
		Assert.Equal(4, Vector3.Distance(n.transform.position, player.position), 3);
		var at = n.transform.position;
		n.Reset();
		Run(1);
		Assert.NotEqual(at, n.transform.position);
	}

	[Fact]
	public void Television()
	{
		var sound = tv.GetComponent<AudioSource>();
		tv.Use();
		Assert.False(sound.isPlaying);
		tv.Use();
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void DispatchReachesOnlyRegisteredHandlers()
	{
		Spot();
		Object.Destroy(n.gameObject);
		EventDispatcher.Instance.Dispatch("neighbor_in_wordrobe");
		EventDispatcher.Instance.Dispatch("nobody_listens");
		Assert.Equal(new[] { "spotted_by_neighbor" }, events);
	}
}
