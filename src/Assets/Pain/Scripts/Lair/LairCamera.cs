/*
 * Eases the camera toward a goal pose each frame. In editor mode the goal is a top-down view 22
 * units high over a point panned by the motion axes and clamped to the map. Otherwise the goal is
 * the first-person pose that LairManagementHack copies in. Each frame the blenders start from the
 * camera's actual transform and field of view, so changes made elsewhere are eased from.
 */
using UnityEngine;
using Photography;

namespace Lair
{
	public class LairCamera : MonoBehaviour 
	{
		blender3_t _position;
		blenderQ_t _rotation;
		blender_t _fieldOfView;

		public bool m_inEditor = true;
		public Vector3 m_fpsPosition;
		public Quaternion m_fpsRotation;
		public float m_fpsFieldOfView;

		Camera _camera = null;

		Vector4 _storedInputButtonPrevious;
		Vector4 _storedInputButton;
		Vector4 _storedInputButtonPress;

		void Start()
		{
			GrabReferences();
			_position.m_end = transform.position;
			_rotation.m_end = transform.rotation;
			_fieldOfView.m_end = _camera.fieldOfView;
		}

		void GrabReferences()
		{
			if(_camera == null)_camera = GetComponent<Camera>();
		}

		void Update()
		{
			GrabReferences();

			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			// Inputs
			_storedInputButtonPrevious = _storedInputButton;
			
			_storedInputButton = new Vector4(
				Input.GetAxis("Shoot"),
				Input.GetAxis("Aim"),
				Input.GetAxis("Menu"),
				Input.GetAxis("Crawl")
				);
			
			for(int i = 0; i < 4; i ++)
			{
				// Gives ±1 only on frames where an axis's absolute value rises, otherwise 0, e.g.
				// going from 0.2 to 0.6 gives 1.
				_storedInputButtonPress[i] = Mathf.Abs(_storedInputButton[i]) > Mathf.Abs(_storedInputButtonPrevious[i]) ? Mathf.Sign(_storedInputButton[i]) : 0.0f;
			}

			// The Menu press leaves the editor only when the manager has no transition timer
			// running.
			if(_storedInputButtonPress[2] > 0.5f && _storedInputButtonPress[2] > 0.5f && LairManagementHack.Active.Ready)
			{
				LairManagementHack.Active.LeaveEditor();
			}


			Vector3 motion = new Vector3(Input.GetAxis("Motion Horizontal"), 0.0f, Input.GetAxis("Motion Vertical"));
			// Pans 13 units per second. The panned goal is then clamped to 0 to twice the map
			// size.
			_position.m_end += motion * Time.deltaTime * 13.0f;
			
			_position.m_end.x = Mathf.Max(0.0f, Mathf.Min(Map.Current.Width * 2.0f, _position.m_end.x));
			_position.m_end.z = Mathf.Max(0.0f, Mathf.Min(Map.Current.Height * 2.0f, _position.m_end.z));

			// The pan above still runs when no camera is found.
			if(_camera == null)return;

			if(m_inEditor == true)
			{
				_position.m_end.y = 22.0f;
				_rotation.m_end = Quaternion.Euler(new Vector3( 90.0f, 0.0f, 0.0f ));
				_fieldOfView.m_end = 60.0f;
			}
			else
			{
				_position.m_end = m_fpsPosition;
				_rotation.m_end = m_fpsRotation;
				_fieldOfView.m_end = m_fpsFieldOfView;
			}


			// Starting from the live transform rather than the last blended value means any
			// outside move is smoothed from where the camera actually is.
			_position.m_current = transform.position;
			_rotation.m_current = transform.rotation;
			_fieldOfView.m_current = _camera.fieldOfView;
			_position.SmoothDamp(0.14f);
			_rotation.SmoothDamp(0.14f);
			_fieldOfView.SmoothDamp(0.14f);
			transform.position = _position.m_current;
			transform.rotation = _rotation.m_current;
			_camera.fieldOfView = _fieldOfView.m_current;
		}
	}
}
