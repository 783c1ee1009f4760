/*
 * Runs the global lair state and the switch between play and the editor. The static Active
 * instance is how other scripts reach it. It advances Game.timeofday and turns the sky light, and
 * it drains player health. Entering the editor starts when the camera item's mode changes to Lair;
 * leaving starts in LeaveEditor. Each starts a one-second timer before the final switch, and Ready
 * stays false while one runs. Its first Update also carves a random floor into Map.Current.
 */
using UnityEngine;
using Photography;

namespace Lair
{
	public class LairManagementHack : MonoBehaviour 
	{
		/// <summary>
		/// Set in Start, so the last manager to start wins.
		/// </summary>
		public static LairManagementHack Active = null;

		public GameObject player = null;
		public Camera playerCamera = null;
		public GameObject building = null;
		public Camera buildingCamera = null;
		public CameraItem cameraItem = null;

		public Light skyLight = null;

		CameraMode cameraMode = CameraMode.Lair;
		LairCamera buildingCameraLair = null;

		int _invite_count = 0;

		bool _ready = false;

		float _toGameTimer = -1.0f;
		float _toEditorTimer = -1.0f;
		
		void Start()
		{
			Active = this;
			cameraMode = cameraItem.Mode;
			buildingCameraLair = buildingCamera.GetComponent<LairCamera>();

			building.SetActive(false);

			_ready = false;
		}
		public bool Ready{ get{ return _toEditorTimer < 0.0f && _toGameTimer < 0.0f; } }
		
		void Update()
		{
			if(_ready == false)
			{
				// random map
				GenerateRandomMap();

				_ready = true;
			}

			// The clock wraps at 1440 and advances 5 per second, so a full cycle takes 288
			// seconds.
			Game.timeofday += Time.deltaTime * 5.0f;
			Game.timeofday %= 1440.0f;

			Game.player_health -= Time.deltaTime * 0.2f;
			// Once health is below zero, the player is disabled and the rest of Update is skipped
			// on every frame after that.
			if(Game.player_health < 0.0f)
			{
				player.SetActive(false);
				return;
			}

			if(skyLight)
			{
				// The clock maps to a full turn of sun pitch, starting at -90°, e.g. 720 gives
				// 90°.
				skyLight.transform.rotation = Quaternion.Euler(Game.timeofday / 1440.0f * 360.0f - 90.0f, 330.0f, 0.0f);
			}
			
			// Runs only on the frame the mode changes to Lair. The building camera starts at the
			// player camera's pose, so LairCamera eases away from the first-person view.
			if(cameraMode != cameraItem.Mode && cameraItem.Mode == CameraMode.Lair)
			{
				building.SetActive(true);
				buildingCameraLair.m_inEditor = true;

				buildingCamera.fieldOfView = playerCamera.fieldOfView;
				buildingCamera.transform.position = playerCamera.transform.position;
				buildingCamera.transform.rotation = playerCamera.transform.rotation;
				
				player.SetActive(false);
	
				_toEditorTimer = 1.0f;
			}

			cameraMode = cameraItem.Mode;

			// delays
			if(_toEditorTimer > 0.0f)
			{
				_toEditorTimer -= Time.deltaTime;
				if(_toEditorTimer <= 0.0f)
				{
					Game.mode = Mode.editor; 
					_toEditorTimer = -1.0f;
				}
			}
			// During the second before play resumes, the first-person pose is refreshed each frame
			// so the building camera eases toward where the player is looking now.
			if(_toGameTimer > 0.0f)
			{
				_toGameTimer -= Time.deltaTime;
				if(_toGameTimer <= 0.0f)
				{
					cameraItem.SetMode(CameraMode.Default);
					building.SetActive(false);
					
					playerCamera.enabled = true;

					Game.mode = Mode.game; 

					Map.Current.UpdateTiles();

					_toGameTimer = -1.0f;
				}
				else
				{
					// track the player's camera in case they move
					buildingCameraLair.m_fpsPosition = playerCamera.transform.position;
					buildingCameraLair.m_fpsRotation = playerCamera.transform.rotation;
					buildingCameraLair.m_fpsFieldOfView = playerCamera.fieldOfView;
				}
			}
		}

		/// <summary>
		/// The player camera stays off while the building camera eases down to it, and the timer
		/// re-enables it. Game.mode becomes game now and again when the timer ends.
		/// </summary>
		public void LeaveEditor()
		{
			player.SetActive(true);
			playerCamera.enabled = false;
	
			buildingCameraLair.m_inEditor = false;
			buildingCameraLair.m_fpsPosition = playerCamera.transform.position;
			buildingCameraLair.m_fpsRotation = playerCamera.transform.rotation;
			buildingCameraLair.m_fpsFieldOfView = playerCamera.fieldOfView;
			_toGameTimer = 1.0f;
		
			Game.mode = Mode.game;
		}
		
		/// <summary>
		/// Each call adds to a running count. From the third invite there is a 1-in-4 chance of a
		/// second hero, and from the seventh another separate 1-in-4 chance of a third.
		/// </summary>
		public void InviteAdventurer()
		{
			_invite_count ++;
			
			int heroCount = 1;
			if(_invite_count >= 3 && Random.Range(0, 4) == 0) heroCount += 1;
			if(_invite_count >= 7 && Random.Range(0, 4) == 0) heroCount += 1;

			for(int i = 0; i < heroCount; i ++)
			{
                            // The player is placed at (2.5, 3, 2.5) and heroes spawn at (0, 3, 0).
                            player.transform.position = new Vector3(2.5f, 3.0f, 2.5f);
                            GameObject heroitem = (GameObject)Instantiate(Files.Current.maleHeroPrefab, new Vector3(0.0f, 3.0f, 0.0f), Quaternion.identity);
			}
		}
		/// <summary>
		/// Opens a 2×2 floor at the origin, then runs two 100-step random walks from (0,0) heading
		/// +x and +z. Each visited tile becomes normal ground, so the result always includes the
		/// origin corner.
		/// </summary>
		void GenerateRandomMap()
		{
			Tile tile;

			tile = Map.Current.Get(0, 0);
			tile.m_type = TileType.GroundNormal;
			Map.Current.Set(0, 0, tile);

			tile = Map.Current.Get(1, 1);
			tile.m_type = TileType.GroundNormal;
			Map.Current.Set(1, 1, tile);

			tile = Map.Current.Get(0, 1);
			tile.m_type = TileType.GroundNormal;
			Map.Current.Set(0, 1, tile);

			tile = Map.Current.Get(1, 0);
			tile.m_type = TileType.GroundNormal;
			Map.Current.Set(1, 0, tile);

			for(int variant = 0; variant <= 1; variant ++)
			{
				int x = 0;
				int z = 0;
				int dir = variant;

				for(int i = 0; i < 100; i ++)
				{
					// Adds -1, 0 or 1 to the heading (Random.Range with ints excludes the
					// maximum), and the wrap keeps it between 0 and 3.
					dir += Random.Range(0, 3) - 1;
					
					if(dir < 0) dir += 4;
					if(dir >= 4) dir -= 4;
					
					switch(dir)
					{
					case 0:
						x ++;
						break;
					case 1:
						z ++;
						break;
					case 2:
						x --;
						break;
					default:
						z --;
						break;
					}

					x = System.Math.Max(0, System.Math.Min(x, Map.Current.Width));
					z = System.Math.Max(0, System.Math.Min(z, Map.Current.Height));
					
					// The walk is kept inside the map by clamping to between 0 and one less than
					// the width or height.
					x = System.Math.Max(0, System.Math.Min(x, Map.Current.Width - 1));
					z = System.Math.Max(0, System.Math.Min(z, Map.Current.Height - 1));

					tile = Map.Current.Get(x, z);
					tile.m_type = TileType.GroundNormal;
					Map.Current.Set(x, z, tile);
				}
			}

			Map.Current.UpdateTiles();
		}
	}

}
