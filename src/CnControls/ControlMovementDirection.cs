/*
 * Flags enum of movement axes, where Both equals Horizontal and Vertical combined bitwise.
 */
using UnityEngine;

namespace CnControls 
{ 	
    [System.Flags]
    public enum ControlMovementDirection {	
        Horizontal=1, 
        Vertical=2, 
        Both=3
    } 
}
