using UnityEngine.InputSystem;

/// <summary>
/// The class the Input System generates from the game's input actions (map Player, action Move on the left stick,
/// the path the OnScreenJoystick writes).
/// </summary>
public class PlayerControls
{
    private readonly InputAction m_Player_Move = new InputAction("Move", binding: "<Gamepad>/leftStick");

    public PlayerActions Player => new PlayerActions(this);

    public void Enable()
    {
        m_Player_Move.Enable();
    }

    public void Disable()
    {
        m_Player_Move.Disable();
    }

    public struct PlayerActions
    {
        private PlayerControls m_Wrapper;

        public PlayerActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Move => m_Wrapper.m_Player_Move;
    }
}
