// Stand-in for the Joystick Pack's Joystick: its Direction is set by the host's finger, within the handle's reach (length 1).
using UnityEngine;

public class Joystick : MonoBehaviour
{
    private Vector2 m_Direction;

    public Vector2 Direction
    {
        get => m_Direction;
        set { float m = value.magnitude; m_Direction = m > 1 ? new Vector2(value.x / m, value.y / m) : value; }
    }
}
