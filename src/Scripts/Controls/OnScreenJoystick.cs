/*
 * Sends the Direction of a Joystick component on this GameObject into an Input System control
 * every frame, so the on-screen stick drives input actions. The control path is stored in
 * m_ControlPath and handed to OnScreenControl through controlPathInternal.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.OnScreen;
using UnityEngine.InputSystem.Switch;

namespace EvnoLor
{
	public class OnScreenJoystick : OnScreenControl
	{
		[SerializeField,InputControl(layout ="Value")]private string m_ControlPath;
		private Joystick _joystick;

		protected override string controlPathInternal
		{
			get => m_ControlPath;
			set => m_ControlPath = value;
		}


		private void Awake()
		{
			_joystick = GetComponent<Joystick>();
		}


		private void Update()
		{
			SendValueToControl(_joystick.Direction);
		}
	}
}
