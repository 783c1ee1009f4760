/*
 * A floating menu of labelled actions, built from what the player's raycast hit. It offers options
 * for a hero, for a trap found on the hit object or its ancestors, or commands about the hit point
 * sent to every living hero. Each frame, the option whose label lies nearest the player camera's
 * line of sight gets a "> " prefix. MarkUse runs that option and destroys the menu; MarkUnused
 * only destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using Photography;

namespace Hero
{
	public class ContextMenu : MonoBehaviour
	{
		class Option
		{
			public string label;
			public System.Action action;
			public TextMesh textMesh;
		}

		List<Option> _options = new List<Option>();
		int _selected = -1;
		PlayerController _player = null;
		Transform _playerCamera = null;

		public void BuildContext(RaycastHit hit, PlayerController player)
		{
			_player = player;

			HeroBase hero = HeroBase.GetHero(hit.transform);
			Lair.CTrapBase trap = FindTrap(hit.transform);
			Vector3 point = hit.point;
			if(hero != null)
			{
				// These actions run later, when MarkUse is called, so the hero is checked again at
				// that point.
				AddOption("Eat", () => { if(hero != null)player.QuickEat(hero); });
				AddOption("Kick", () => { if(hero != null)hero.ActionKicked(player.transform.position); });
			}
			else if(trap != null)
			{
				AddOption("Trigger", () => { if(trap != null)trap.Trigger(); });
			}
			else
			{
				AddOption("Pose here", () =>
				{
					foreach(HeroBase target in HeroBase.Listing)
					{
						if(target.Dead == false)target.CommandPoseAt(point);
					}
				});
				AddOption("Safe here", () =>
				{
					foreach(HeroBase target in HeroBase.Listing)
					{
						if(target.Dead == false)target.CommandSafeAt(point);
					}
				});
				AddOption("Trap here", () =>
				{
					foreach(HeroBase target in HeroBase.Listing)
					{
						if(target.Dead == false)target.CommandTrapAt(point);
					}
				});
			}

			UpdateSelection();
		}

		public void MarkUse()
		{
			// _selected stays -1 until UpdateSelection has found the player's camera; in that case
			// no action runs.
			if(_selected >= 0 && _selected < _options.Count)
			{
				_options[_selected].action();
			}
			Destroy(gameObject);
		}
		public void MarkUnused()
		{
			Destroy(gameObject);
		}

		void Update()
		{
			UpdateSelection();
		}

		static Lair.CTrapBase FindTrap(Transform hitTransform)
		{
			Transform currentTransform = hitTransform;
			while(currentTransform != null)
			{
				Lair.CTrapBase trap = currentTransform.GetComponent<Lair.CTrapBase>();
				if(trap != null)
				{
					return trap;
				}
				currentTransform = currentTransform.parent;
			}
			return null;
		}

		void AddOption(string label, System.Action action)
		{
			GameObject labelObject = new GameObject(label);
			labelObject.transform.parent = transform;
			// Labels stack upward 0.5 units apart: the first at 0.5, the second at 1.0, the third
			// at 1.5.
			labelObject.transform.localPosition = new Vector3(0.0f, 0.5f * (_options.Count + 1), 0.0f);

			Option option = new Option();
			option.label = label;
			option.action = action;
			option.textMesh = labelObject.AddComponent<TextMesh>();
			option.textMesh.text = label;
			_options.Add(option);
		}

		void UpdateSelection()
		{
			if(_player == null || _options.Count == 0)
			{
				return;
			}
			// Looks for a direct child named "Camera", as GameStart gives the player; once found,
			// it is kept.
			if(_playerCamera == null)_playerCamera = _player.transform.Find("Camera");
			if(_playerCamera == null)
			{
				return;
			}

			// the option nearest to the player's line of sight
			Vector3 origin = _playerCamera.position;
			Vector3 direction = _playerCamera.forward;
			float nearest = 0.0f;
			_selected = -1;
			for(int i = 0; i < _options.Count; i ++)
			{
				Vector3 offset = _options[i].textMesh.transform.position - origin;
				// Distance from the label to the sight line, found by removing the part of offset
				// that lies along forward. Example: camera at the origin facing (0,0,1), label at
				// (0.3,0,2): the dot product is 2, leaving (0.3,0,0), so the distance is 0.3.
				float distance = (offset - Vector3.Dot(offset, direction) * direction).magnitude;
				// Strict less-than keeps the earlier option on a tie.
				if(_selected < 0 || distance < nearest)
				{
					nearest = distance;
					_selected = i;
				}
			}

			for(int i = 0; i < _options.Count; i ++)
			{
				_options[i].textMesh.text = i == _selected ? "> " + _options[i].label : _options[i].label;
			}
		}
	}
}
