// Stand-in for the Joystick Pack's Joystick: its Direction is set by the host's finger.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public Vector2 Direction { get; set; }
}
