/*
 * Marker component whose transform position serves as a patrol destination.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {
}
