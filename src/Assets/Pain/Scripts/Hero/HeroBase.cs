/*
 * Runs one physics-driven hero character. Start registers it in a static list shared by every
 * hero, caches child parts, fills its info through Generator, sets health, and prepares the AI
 * grid. Each Update runs the AI, which picks a world goal, plans a grid path through AIMap and
 * writes the next waypoint into _targetPosition. It also counts down the stun and pose timers that
 * choose the animation. FixedUpdate turns _targetPosition into rigidbody velocity unless the hero
 * is stunned or posing. Other scripts drive it through OnDamaged, the Command and Action methods
 * and the static lookups; at zero health the body stops acting and is left to physics.
 */
using System.Collections.Generic;
using UnityEngine;
using Lair;
using Photography;

namespace Hero
{
	public class HeroBase : MonoBehaviour 
	{
		[System.Serializable]
		public class MovementSettings
		{
			/// <summary>
			/// On the ground this is multiplied by the physics step to give horizontal speed, e.g.
			/// 300 × 0.02 s = 6 units per second; in the air it is the horizontal speed below which
			/// air steering still adds velocity.
			/// </summary>
			public float runSpeed = 300.0f;
			public float jumpSpeed = 8.0f;
			/// <summary>
			/// Scales the per-step velocity added while airborne, e.g. 2 × 0.02 s adds 0.04 units
			/// per second each physics step.
			/// </summary>
			public float airRunAcceleration = 2.0f;
		}
		[SerializeField]
		MovementSettings m_moveSettings = new MovementSettings();
		/// <summary>
		/// These references are cached by GetComponentReferences; the ones under "Model" stay null
		/// if that child is absent.
		/// </summary>
		Rigidbody _rigidbody = null;
		Transform _headTransform = null;
		/// <summary>
		/// Its HasCollision choice splits UpdateMotion between ground speed and air steering.
		/// </summary>
		CollisionDetector _floorDetector = null;
		CollisionDetector _chestDetector = null;
		/// <summary>
		/// Switched off when the hero dies.
		/// </summary>
		GameObject _collision = null;

		Transform _model = null;
		Animation _animation = null;
		/// <summary>
		/// Used after death to pull the root transform to where the body has fallen.
		/// </summary>
		Transform _model_pelvis = null;
		SkinnedMeshRenderer _model_head = null;

		/// <summary>
		/// Generator.HeroInfo fills this at Start. Of these values, this class reads only guts
		/// (below 0.5 flees, otherwise attacks) and skill (scales damage dealt to the player).
		/// </summary>
		[System.Serializable]
		public struct heroinfo_t
		{
			public string name;
			public int gender;
			public float attribute_popularity;
			public float attribute_greed;
			public float attribute_confidence;
			public float attribute_guts;
			public float attribute_skill;
			public float attribute_tastiness;

			public phone_t pref_phone;
		}
		[SerializeField]
		public heroinfo_t m_heroInfo = new heroinfo_t();
		
		/// <summary>
		/// Start copies this into _health, and the AI reacts once health falls below 80% of it,
		/// e.g. below 64 with the default of 80.
		/// </summary>
		public float m_maxHealth = 80.0f;

		[System.Serializable]
		public struct prefabinfo_t
		{
			public GameObject bloodSplatter;
		}
		[SerializeField]
		public prefabinfo_t m_prefabInfo = new prefabinfo_t();

		/// <summary>
		/// Every started hero adds itself here and OnDestroy removes it, so HaveLiveHero and
		/// LiveHero only scan heroes that still exist.
		/// </summary>
		static List<HeroBase> _herolisting = new List<HeroBase>();
		public static List<HeroBase> Listing{ get{ return _herolisting; } }

		/// <summary>
		/// Start overwrites this starting health with m_maxHealth.
		/// </summary>
		float _health = 100.0f;
		/// <summary>
		/// Stun and pose count down in Update and stay active while positive; _settime only
		/// accumulates after death.
		/// </summary>
		float _stuntime = 0.0f;
		float _posetime = 0.0f;
		float _settime = 0.0f;

		public bool Dead{ get{ return _health <= 0.0f; } }
		public bool Stunned{ get{ return _stuntime > 0.0f; } }
		/// <summary>
		/// A dead hero never counts as posing, even with pose time left.
		/// </summary>
		public bool Posing{ get{ return Dead == false && _posetime > 0.0f; } }

		public enum MainMode
		{
			GoalSearch,
			Attack,
			Flee
		}
		enum Task
		{
			Exploring,
			Thinking,
			Backtracking,
			Posing,
			Fleeing,
			Hunting
		}

		/// <summary>
		/// Starts in GoalSearch; this class only ever moves it to Flee or Attack and never sets it
		/// back.
		/// </summary>
		MainMode _ai_mode = MainMode.GoalSearch;
		public MainMode AIMode{ get{ return _ai_mode; } }

		/// <summary>
		/// Sub-state that is used only while in GoalSearch mode.
		/// </summary>
		Task _ai_current_task = Task.Exploring;
		AIMap _ai_map = null;
		AIPath _ai_path = null;
		/// <summary>
		/// Once this passes 5 seconds, the path is planned again.
		/// </summary>
		float _ai_path_age = 0.0f;
		bool _ai_path_done = false;
		/// <summary>
		/// A negative value delays the next random goal, e.g. resetting to -2 gives 4 seconds
		/// before it passes 2 again.
		/// </summary>
		float _ai_variant_timer = 0.0f;
		float _ai_state_timer = 0.0f;

		/// <summary>
		/// World-space goal that paths are planned to.
		/// </summary>
		Vector3 _ai_target_position = new Vector3();
		Vector3 _ai_target_pose = new Vector3();
		bool _ai_go_pose = false;
		/// <summary>
		/// Immediate steering point that UpdateMotion reads; it is usually the current path
		/// waypoint.
		/// </summary>
		Vector3 _targetPosition = new Vector3();
		bool _inMotion = false;


		/// <summary>
		/// The hero is registered before anything else, and references are cached before Update can
		/// use the animation, head or rigidbody.
		/// </summary>
		void Start()
		{
			if(_herolisting.Contains(this) == false)_herolisting.Add(this);
			
			GetComponentReferences();
			
			Generate();
			
			_health = m_maxHealth;

			InitAI();
		}
		
		/// <summary>
		/// Each null check lets this run again without replacing found references. FloorDetector,
		/// ChestDetector and Collision are required, because a missing child makes the chained call
		/// throw.
		/// </summary>
		void GetComponentReferences()
		{
			if(_rigidbody == null)_rigidbody = GetComponent<Rigidbody>();
			if(_headTransform == null)_headTransform = transform.FindChildRecursively("HeadPoint");
			if(_floorDetector == null)_floorDetector = transform.FindChild("FloorDetector").GetComponent<CollisionDetector>();
			if(_chestDetector == null)_chestDetector = transform.FindChild("ChestDetector").GetComponent<CollisionDetector>();
			if(_collision == null)_collision = transform.Find("Collision").gameObject;
			if(_model == null)_model = transform.Find("Model");
			if(_model != null)if(_animation == null)_animation = _model.GetComponent<Animation>();
			if(_model != null)if(_model_pelvis == null)_model_pelvis = _model.transform.FindChildRecursively("Bip001 Pelvis");
			if(_model != null)if(_model_head == null)_model_head = _model.FindChild("polyHead").GetComponent<SkinnedMeshRenderer>();
		}
		
		void Generate()
		{
			// Fills m_heroInfo in place through ref, replacing any values set in the inspector.
			Generator.HeroInfo(ref m_heroInfo);
		}

		void OnDestroy()
		{
			// Removes this hero so the shared list holds no destroyed heroes, for example after a
			// fleeing hero reaches the exit.
			if(_herolisting.Contains(this))_herolisting.Remove(this);
		}
		
		/// <summary>
		/// The AI runs before the timers count down. The animation priority is pose, then stun,
		/// then run or idle.
		/// </summary>
		void Update() 
		{
			if(Dead == false)
			{
				UpdateAI();
				
				_stuntime -= Time.deltaTime;
				_posetime -= Time.deltaTime;
				
				if(Posing) 
				{
					_animation.CrossFade("pose", 0.5f);
					
					_model_head.SetBlendShapeWeight(1, 20.0f);
					_model_head.SetBlendShapeWeight(2, 0.0f);
				}
				else if(Stunned)
				{
					_animation.CrossFade("stun", 0.3f);
					
					_model_head.SetBlendShapeWeight(2, 30.0f);
				}
				else
				{
					_model_head.SetBlendShapeWeight(1, 0.0f);
					_model_head.SetBlendShapeWeight(2, 0.0f);
					
					if(_inMotion) 
					{
						_animation.CrossFade("run", 0.5f);
						_animation["run"].speed = 3.4f;
					}
					else
					{
						_animation.CrossFade("idle", 0.5f);
					}
				}
			}
			else
			{
				// After death, animation and collision are off and the rigidbody is kinematic.
				_model_head.SetBlendShapeWeight(2, 100.0f);
				
				_rigidbody.isKinematic = true;
				_collision.SetActive(false);
				_animation.enabled = false;
				
				_settime += Time.deltaTime;
				// Once per second the root is moved to the pelvis and the pelvis is reset under
				// it, so the object's position follows the fallen body.
				if(_settime > 1.0f)
				{
					transform.position = _model_pelvis.position;
					_model_pelvis.localPosition = Vector3.zero;
					_settime = 0.0f;
				}
			}
		}

		void FixedUpdate()
		{
			if(Dead == false)
			{
				if(Stunned == false && Posing == false)
				{
					UpdateMotion();
				}
			}
		}
		
		/// <summary>
		/// Returns false for an empty list or when every hero is dead.
		/// </summary>
		public static bool HaveLiveHero
		{
			get
			{
				foreach(HeroBase hero in Listing)
				{
					if(hero.Dead == false)
					{
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Gives the first living hero in registration order, or null.
		/// </summary>
		public static HeroBase LiveHero
		{
			get
			{
				foreach(HeroBase hero in Listing)
				{
					if(hero.Dead == false)
					{
						return hero;
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Walks up the parents from a hit transform so that a hit on a child collider resolves to
		/// the hero that owns it; returns null if no ancestor has one.
		/// </summary>
		public static HeroBase GetHero(Transform hitTransform)
		{
			Transform currentTransform = hitTransform;
			while(currentTransform != null)
			{
				HeroBase hero = currentTransform.gameObject.GetComponent<HeroBase>();
				if(hero != null)
				{
					return hero;
				}
				currentTransform = currentTransform.parent;
			}
			return null;
		}
		public float Health{ get{ return _health; } }
		/// <summary>
		/// sourceDirection is used as a world position. Damage is still subtracted when the hero is
		/// already dead, but OnDeath runs only on the living-to-dead transition.
		/// </summary>
		public void OnDamaged(float damage, Vector3 sourceDirection)
		{
			bool wasLive = Dead == false;
			_health -= damage;
			
			if(wasLive == true && Dead == true)
			{
				OnDeath();
			}

			_stuntime = Mathf.Max(_stuntime, 0.1f);
					
			Vector3 posDiff = sourceDirection - transform.position;
			// The blood appears 0.5 units from the hero toward the source and faces the source.
			Object.Instantiate(m_prefabInfo.bloodSplatter, transform.position + posDiff.normalized * 0.5f, Quaternion.FromToRotation(Vector3.forward, posDiff.normalized));
			// Pushes away from the source with a force between 1200 and 3600, applied at the
			// source point.
			_rigidbody.AddForceAtPosition(-posDiff.normalized * 600.0f * Random.Range(2.0f, 6.0f), sourceDirection);
		}
		
		public void OnDeath()
		{
			// Letting the body rotate allows it to topple once dead.
			_rigidbody.freezeRotation = false;
		}

		/// <summary>
		/// Setting the pose time to -1 ends any current pose. The flag is read on the next
		/// UpdateAI, which switches the task to Posing and heads for the target.
		/// </summary>
		public void CommandPoseAt(Vector3 targetPosition)
		{
			_posetime = -1.0f;
			_ai_target_pose = targetPosition;
			_ai_go_pose = true;

			Debug.Log("Told to pose at "+targetPosition);
		}
		public void CommandTrapAt(Vector3 targetPosition)
		{
			Debug.Log("Told there's a trap at "+targetPosition);
		}
		public void CommandSafeAt(Vector3 targetPosition)
		{
			// At -4 the timer needs 6 seconds to pass 2, so Exploring keeps this goal that long
			// before picking a random one. Clearing the path forces a new plan.
			_ai_variant_timer = -4.0f;
			_ai_target_position = targetPosition;
			_ai_path = null;

			Debug.Log("Told it was safe at "+targetPosition);
		}

		/// <summary>
		/// Acts only within 2 units. Setting y to 0.8 before normalizing launches the hero upward,
		/// e.g. dir (1,0,0) gives a velocity of about (7.03, 5.62, 0). The 4 health is subtracted
		/// without going through OnDamaged.
		/// </summary>
		public void ActionKicked(Vector3 kickSource)
		{
			Vector3 dir = transform.position - kickSource;
			if(dir.magnitude < 2.0f) 
			{
				Debug.Log("kick");
				dir.y = 0.8f;
				_rigidbody.velocity = dir.normalized * 9.0f;
				_stuntime = Mathf.Max(_stuntime, 0.3f);
				_health -= 4.0f;
			}
		}
		public void ActionFlashStun(Vector3 flashSource)
		{
			_stuntime = Mathf.Max(_stuntime, 4.0f);
		}


		/// <summary>
		/// _targetPosition starts at the hero itself, so it does not move until a path sets a
		/// waypoint. Without a map, _ai_map stays null and UpdateAI calls this again every frame.
		/// </summary>
		void InitAI()
		{
			_targetPosition = transform.position;

			_ai_target_position = transform.position;
			_ai_target_position = new Vector3(10, 0, 10);
			
			if(Map.Current != null) 
			{
				_ai_map = new AIMap(Map.Current.Width, Map.Current.Height);
			}
		}
		void UpdateAI_PathNavigate()
		{
			// determine path
			IVector2 currentCoord = AIMap.Coordinate(transform.position);
			IVector2 targetCoord = AIMap.Coordinate(_ai_target_position);
			
			// A new path is planned when none exists or the current one is older than 5 seconds;
			// clearing _ai_path elsewhere forces a plan here.
			if(_ai_path == null || _ai_path_age > 5.0f) 
			{
				_ai_path = _ai_map.CreatePath(currentCoord.x, currentCoord.y, targetCoord.x, targetCoord.y);
				_ai_path_age = 0.0f;
			}
			
			// path to motion
			if(_ai_path.path.Count > 0)
			{
				_ai_path_done = false;
				
				_targetPosition = AIMap.World(_ai_path.path[_ai_path.current]);
				
				Vector3 diff = transform.position - _targetPosition;
				diff.y = 0.0f;
				// The waypoint counts as reached within 0.7 units horizontally. On the last
				// waypoint, current is held at the final index and _ai_path_done is set.
				if(diff.magnitude < 0.7f)
				{
					_ai_path.current ++;
					if(_ai_path.current >= _ai_path.path.Count)
					{
						_ai_path_done = true;
						_ai_path.current = _ai_path.path.Count - 1;
					}
				}
			}
		}
		/// <summary>
		/// On a frame where there is still no map, it only retries setup.
		/// </summary>
		void UpdateAI()
		{
			if(_ai_map == null)
			{
				InitAI();
				return;
			}
			
			_ai_path_age += Time.deltaTime;
			_ai_variant_timer += Time.deltaTime;
			_ai_state_timer += Time.deltaTime;

			IVector2 currentCoord = AIMap.Coordinate(transform.position);
			IVector2 targetCoord = AIMap.Coordinate(_ai_target_position);

			// process flags
			if(_ai_go_pose == true)
			{
				_ai_current_task = Task.Posing;
				_ai_go_pose = false;
				
				_ai_target_position = _ai_target_pose;
				_ai_path = null;
			}

			if(_ai_mode == MainMode.GoalSearch)
			{
				if(_ai_current_task == Task.Exploring)
				{
					// move around
					if(_ai_variant_timer > 2.0f)
					{
						_ai_target_position.x = Random.Range(0.0f, Map.Current.Width * 2.0f);
						_ai_target_position.z = Random.Range(0.0f, Map.Current.Height * 2.0f);
						_ai_variant_timer = -2.0f;
					}

					UpdateAI_PathNavigate();

					// wait around?
					if(_ai_state_timer > 8.0f)
					{
						_ai_current_task = Task.Thinking;
						_ai_state_timer = 0.0f;
					}

					// lock on
					if(LairManagementHack.Active)
					{
						float playerDist = (LairManagementHack.Active.player.transform.position - transform.position).magnitude;
						if(playerDist > 16.0f)
						{
							_targetPosition = LairManagementHack.Active.player.transform.position;
						}
						else if(playerDist > 9.0f)
						{
							_targetPosition = transform.position;
						}
					}
				}
				else if(_ai_current_task == Task.Backtracking)
				{
				}
				else if(_ai_current_task == Task.Thinking)
				{
					// wait couple seconds then move off
					if(Posing == true || Stunned == true)
					{
						
					}
					else if(_ai_state_timer > 1.0f)
					{
						_ai_current_task = Task.Exploring;
					}
				}
				else if(_ai_current_task == Task.Posing)
				{
					// move around
					UpdateAI_PathNavigate();

					if(_ai_path.valid == false)
					{
						_ai_current_task = Task.Thinking;
					}
					else if(_ai_path_done && Posing == false)
					{
						_posetime = 8.0f;
						_ai_current_task = Task.Thinking;
					}
				}
				else if(_ai_current_task == Task.Fleeing)
				{
				}

				// feed
				if(LairManagementHack.Active && LairManagementHack.Active.player.GetComponent<PlayerController>().IsMonster) 
				{
					if(IsVisible(LairManagementHack.Active.player.transform.position))
					{
						_ai_path = null;
						if(m_heroInfo.attribute_guts < 0.5f)
						{
							_ai_mode = MainMode.Flee;
							OnFlee();	
						}
						else
						{
							_ai_mode = MainMode.Attack;
							OnAggress();
						}
					}
				}
			
				// flee
				if(_health < m_maxHealth * 0.80f)
				{
					_ai_path = null;
					if(m_heroInfo.attribute_guts < 0.5f)
					{
						_ai_mode = MainMode.Flee;
						OnFlee();	
					}
					else
					{
						_ai_mode = MainMode.Attack;
						OnAggress();
					}
				}
			}
			else if(_ai_mode == MainMode.Flee)
			{
				// Flee mode cancels any pose and forces the Fleeing task on every frame, so the
				// Thinking set below lasts only until the next frame.
				_posetime = -1.0f;
				_ai_current_task = Task.Fleeing;
				
				// run to exit
				if(_ai_current_task == Task.Fleeing)
				{
					// The exit goal is just off the map origin; reaching the end of the path
					// destroys the hero, which also removes it from the listing.
					_ai_target_position.x = -0.1f;
					_ai_target_position.z = -0.1f;

					UpdateAI_PathNavigate();

					if(_ai_path.valid == false)
					{
						_ai_current_task = Task.Thinking;
					}
					else if(_ai_path_done)
					{
						Destroy(gameObject);
					}
				}
			}
			else if(_ai_mode == MainMode.Attack)
			{
				_ai_current_task = Task.Hunting;

				// move around
				if(_ai_variant_timer > 2.0f)
				{
					_ai_target_position.x = Random.Range(0.0f, Map.Current.Width * 2.0f);
					_ai_target_position.z = Random.Range(0.0f, Map.Current.Height * 2.0f);
					_ai_variant_timer = -2.0f;
				}

				// player?
				if(LairManagementHack.Active && IsVisible(LairManagementHack.Active.player.transform.position))
				{
					_ai_target_position = LairManagementHack.Active.player.transform.position;
				}

				UpdateAI_PathNavigate();
				
				// _inMotion is false once the hero is within 0.5 units of the waypoint, so it
				// attacks only when it has stopped.
				if(_inMotion == false)
				{
					// attack
					Vector3 diff = _ai_target_position - transform.position;
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0.0f, Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg, 0.0f), 0.1f);
				
					// The state timer serves as a one-second cooldown here. Damage is 10 + 90 ×
					// skill, e.g. 55 with a skill of 0.5.
					if(diff.magnitude < 3.0f && _ai_state_timer > 1.0f)
					{
						_ai_state_timer = 0.0f;

						LairManagementHack.Active.player.GetComponent<PlayerController>().PunchView(Random.onUnitSphere * 20.0f);
						Game.player_health -= 10.0f + 90.0f * m_heroInfo.attribute_skill;
						Object.Instantiate(m_prefabInfo.bloodSplatter, LairManagementHack.Active.player.transform.position, Quaternion.FromToRotation(Vector3.forward, diff.normalized));
					}
				}
			}
		}
		/// <summary>
		/// Visible means closer than 13 units in 3D and not behind: the dot product above -0.2
		/// allows about 101.5° either side of forward.
		/// </summary>
		public bool IsVisible(Vector3 position)
		{
			Vector3 diff = position - transform.position;
			if(diff.magnitude < 13.0f && Vector3.Dot(diff.normalized, transform.forward) > -0.2f)
			{
				return true;
			}
			return false;
		}
		public void OnFlee()
		{
			
		}
		public void OnAggress()
		{
			
		}

		/// <summary>
		/// The target direction is taken in local space, flattened, and counts as motion only
		/// beyond 0.5 units, so small offsets leave the hero idle.
		/// </summary>
		void UpdateMotion()
		{
			// target rotation
			Vector3 targetDirection = Quaternion.Inverse(transform.rotation) * (_targetPosition - transform.position);
			targetDirection.y = 0.0f;
			if(targetDirection.magnitude > 0.5f) 
			{
				targetDirection = targetDirection.normalized;
				_inMotion = true;
			}
			else
			{
				targetDirection = Vector3.zero;
				_inMotion = false;
			}

			Vector3 motion = _rigidbody.velocity;
			
			// apply with move speed	
			Vector2 cappedMovement = new Vector2(targetDirection.x, targetDirection.z);
			// The vector is already unit length or zero; this keeps its length at 1 or less.
			cappedMovement = cappedMovement.normalized * Mathf.Min(cappedMovement.magnitude, 1.0f);
			
			Vector3 deltaMotion = transform.rotation * new Vector3(cappedMovement.x, 0.0f, cappedMovement.y) * Time.deltaTime * m_moveSettings.runSpeed;
		
			// floor
			if(_floorDetector.HasCollision == true)
			{
				motion.x = deltaMotion.x;
				motion.z = deltaMotion.z;
			}
			else
			{
				Vector2 noGravityMag = new Vector2(motion.x, motion.z);
				// In the air, steering only adds velocity while the horizontal speed is below
				// runSpeed, and the rigidbody keeps its momentum.
				if(noGravityMag.magnitude < m_moveSettings.runSpeed)
				{
					deltaMotion = transform.rotation * new Vector3(cappedMovement.x, 0.0f, cappedMovement.y);
					
					motion.x = motion.x + deltaMotion.x * Time.deltaTime * m_moveSettings.airRunAcceleration;
					motion.z = motion.z + deltaMotion.z * Time.deltaTime * m_moveSettings.airRunAcceleration;
				}
			}
			
			// update
			_rigidbody.velocity = motion;
			
			// rotation
			if(_inMotion == true)
			{
				// The hero turns 10% per step toward its velocity heading, not toward the target.
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0.0f, Mathf.Atan2(motion.x, motion.z) * Mathf.Rad2Deg, 0.0f), 0.1f);
			}
		}
	}
}
