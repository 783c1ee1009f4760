/*
 * Runs the player's handheld camera: a photo mode that captures and scores pictures for money, a
 * menu, a photo gallery and a spyglass that shows a hero's attributes. Each frame, Update
 * refetches any missing scene references, slides the loader panel according to the shown flag,
 * fades the flash light and shows the panel for the current mode. It also reads stick input to
 * move the menu or gallery selection. Use acts on that state, either taking a photo or carrying
 * out the chosen menu item, while SetMode, SetShown and SetSpyglassTarget let other code drive the
 * mode, visibility and spyglass target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photography {
/// <summary>
/// Keeps SmoothDamp's velocity inside the struct, so it must be held in a field and called in
/// place; calling it on a copy would lose the velocity between frames.
/// </summary>
public struct blender_t {
	public float m_current;
	public float m_start;
	public float m_end;
	private float _velocity;

	public void SmoothDamp(float smoothTime) {
		m_current = Mathf.SmoothDamp(m_current, m_end, ref _velocity, smoothTime);
	}
}
public struct blender3_t {
	public Vector3 m_current;
	public Vector3 m_start;
	public Vector3 m_end;
	private Vector3 _velocity;
	
	public void SmoothDamp(float smoothTime) {
		m_current = Vector3.SmoothDamp(m_current, m_end, ref _velocity, smoothTime);
	}
	/// <summary>
	/// Damps each Euler component the short way round 360 degrees, so 350 heads toward 10 through
	/// 0.
	/// </summary>
	public void SmoothDampAngle(float smoothTime) {
		m_current.x = Mathf.SmoothDampAngle(m_current.x, m_end.x, ref _velocity.x, smoothTime);
		m_current.y = Mathf.SmoothDampAngle(m_current.y, m_end.y, ref _velocity.y, smoothTime);
		m_current.z = Mathf.SmoothDampAngle(m_current.z, m_end.z, ref _velocity.z, smoothTime);
	}
}
public struct blenderQ_t {
	public Quaternion m_current;
	public Quaternion m_start;
	public Quaternion m_end;
	private Vector4 _velocity;
	
	/// <summary>
	/// Damps each quaternion component on its own, with one velocity per component stored in a
	/// Vector4.
	/// </summary>
	public void SmoothDamp(float smoothTime) {
		m_current.x = Mathf.SmoothDamp(m_current.x, m_end.x, ref _velocity.x, smoothTime);
		m_current.y = Mathf.SmoothDamp(m_current.y, m_end.y, ref _velocity.y, smoothTime);
		m_current.z = Mathf.SmoothDamp(m_current.z, m_end.z, ref _velocity.z, smoothTime);
		m_current.w = Mathf.SmoothDamp(m_current.w, m_end.w, ref _velocity.w, smoothTime);
	}
}

public class CameraItem : MonoBehaviour {
	private PlayerController _controller;
	private Transform _canvas;
	private Transform _loaderScreen;
	private Camera _camera;
	
	private Transform _panelPhotomode;
	private TextMesh _photomode_textmesh0;
	
	private Transform _panelMenu;
	/// <summary>
	/// Six menu tiles found by the names tile0 to tile5; the selection index 0 to 5 picks both the
	/// tile under the selector and the action that Use performs.
	/// </summary>
	private Transform[] _menumode_tiles;
	private int _menumode_selection;
	private Transform _menumode_selector;
	/// <summary>
	/// Last frame's motion axes, used to detect a fresh push so that a held stick does not keep
	/// adding impulses.
	/// </summary>
	private Vector3 _menumode_motion_previous;
	/// <summary>
	/// Accumulated navigation input shared by the menu and the gallery; crossing a threshold moves
	/// the selection and resets this value.
	/// </summary>
	private Vector3 _menumode_motion;
	
	private Transform _panelGallery;
	private Renderer _galleryBasicRenderer;
	private int _gallerySelection;
	
	private Transform _panelSpyglass;
	private TextMesh _spyglass_textmesh;
	private Hero.HeroBase _spyglass_target;
	
	private Light _light_flash;
	
	private TextMesh[] _time_textmeshes;
	private TextMesh[] _money_textmeshes;
	
	private bool _shown;
	private CameraMode _mode;
	private CameraMode _mode_previous;
	
	/// <summary>
	/// Tracks the loader panel's local y between frames; only its velocity carries over, since
	/// m_current is reloaded from the transform in each Update.
	/// </summary>
	private blender_t _loader_y;

	[Serializable]
	public struct photo_scoresheet_t {
		public bool has_hero;
		public bool has_action;
		public bool has_lewd;
		public bool has_blood;
		public bool has_treasure;
		public bool hero_posing;
		public bool hero_dying;
		public float bonus;
	}
	[Serializable]
	public class PhotoInfo {
		public Texture2D photo;
		public photo_scoresheet_t scoresheet;
	}
	/// <summary>
	/// Captured photos; Use refuses to add beyond 30, and the menu's invite item clears the list.
	/// </summary>
	public List<PhotoInfo> m_photos = new List<PhotoInfo>();

	// Use this for initialization
	void Start () {
		GrabReferences();
		
		_mode = CameraMode.Default;
		
	    // The flash is a spot light on the camera that starts at zero intensity, so it only shows
	    // once Use raises it.
	    if (_camera) {
	        _light_flash = _camera.gameObject.AddComponent<Light>();
	        _light_flash.type = LightType.Spot;
	        _light_flash.spotAngle = 130f;
	        _light_flash.shadows = LightShadows.Hard;
	        _light_flash.shadowStrength = 1f;
	        _light_flash.intensity = 0f;
	        _light_flash.range = 30f;
	    }
	}
	
	/// <summary>
	/// Each reference is looked up only while it is still null, so this can run every frame and
	/// still pick up objects that appear later. Unity's null check also treats destroyed objects as
	/// missing, so they get looked up again.
	/// </summary>
	void GrabReferences() {
		if (_controller == null) {
		    _controller = transform.parent.GetComponent<PlayerController>();
		}
	    if (_camera == null) {
	        _camera = transform.FindChild("Camera").GetComponent<Camera>();
	    }
	    
	    if (_canvas == null) {
	        _canvas = transform.FindChild("Camera").FindChild("Canvas");
	    }
	    
	    if (_canvas && _loaderScreen == null) {
	        _loaderScreen = _canvas.FindChild("panelLoader");
	    }
	    
	    if (_canvas && _panelPhotomode == null) {
	        _panelPhotomode = _canvas.FindChild("panelPhotoMode");
	    }
	    if (_panelPhotomode && _photomode_textmesh0 == null) {
	        _photomode_textmesh0 = _panelPhotomode.FindChild("textmeshStatus0").GetComponent<TextMesh>();
	    }
	    
	    if (_canvas && _panelMenu == null) {
	        _panelMenu = _canvas.FindChild("panelMenu");
	    }
	    if (_panelMenu && _menumode_selector == null) {
	        _menumode_selector = _panelMenu.FindChild("selector");
	    }
	    if (_panelMenu) {
	    	// Rebuilds the tile array when it is missing or its first entry was lost, and
	    	// recolours tile3 each time it is rebuilt.
	    	if (_menumode_tiles == null || _menumode_tiles[0] == null) {
		        _menumode_tiles = new Transform[6];
		        for (int i = 0; i < 6; i++) {
		        	_menumode_tiles[i] = _panelMenu.FindChild("tile"+i);
		        }
		        _menumode_tiles[3].GetComponent<Renderer>().material.color = new Color(0.7f, 0.1f, 0.2f);
		    }
	    }
	    
	    if (_canvas && _panelGallery == null) {
	        _panelGallery = _canvas.FindChild("panelPhotos");
	    }
	    if (_panelGallery && _galleryBasicRenderer == null) {
	        _galleryBasicRenderer = _panelGallery.FindChild("basic").GetComponent<Renderer>();
	    }
	    
	    if (_canvas && _panelSpyglass == null) {
	        _panelSpyglass = _canvas.FindChild("panelSpyglass");
	    }
	    if (_panelSpyglass && _spyglass_textmesh == null) {
	        _spyglass_textmesh = _panelSpyglass.FindChild("label0").GetComponent<TextMesh>();
	    }
	    if (_time_textmeshes == null) {
	        _time_textmeshes = new TextMesh[2];
	    }
	    if (_panelMenu && _time_textmeshes[0] == null) {
	        _time_textmeshes[0] = _panelMenu.FindChild("time").GetComponent<TextMesh>();
	    }
	    if (_panelSpyglass && _time_textmeshes[1] == null) {
	        _time_textmeshes[1] = _panelSpyglass.FindChild("time").GetComponent<TextMesh>();
	    }
	    if (_money_textmeshes == null) {
	        _money_textmeshes = new TextMesh[2];
	    }
	    if (_panelMenu && _money_textmeshes[0] == null) {
	        _money_textmeshes[0] = _panelMenu.FindChild("money").GetComponent<TextMesh>();
	    }
	    if (_panelSpyglass && _money_textmeshes[1] == null) {
	        _money_textmeshes[1] = _panelSpyglass.FindChild("money").GetComponent<TextMesh>();
	    }
	}
	
	// Update is called once per frame
	void Update () {
		GrabReferences();
		
		// Retargets the loader to local y 10 while shown and 0 while hidden, easing over about 0.3
		// s from wherever it actually is.
		Vector3 vec = _loaderScreen.transform.localPosition;
		if (_shown) {
			_loader_y.m_end = 10f;
		} else {
			_loader_y.m_end = 0f;
		}
		_loader_y.m_current = vec.y;
		_loader_y.SmoothDamp(0.3f);
		vec.y = _loader_y.m_current;
		_loaderScreen.transform.localPosition = vec;
		
		// After a shot at intensity 4, the flash drops at 8 per second down to 1, then at 4 per
		// second, so it fades out in about 0.6 s; any overshoot below zero is reset to 0 on the
		// next frame.
		if (_light_flash.intensity > 0f) {
			if (_light_flash.intensity > 1f) {
		   			_light_flash.intensity -= Time.deltaTime * 8f;
			} else {
		   			_light_flash.intensity -= Time.deltaTime * 4f;
		   	} 
		} else {
	   			_light_flash.intensity = 0f;
	   	} 
		
		if (_mode == CameraMode.Default && _shown) {
			_panelPhotomode.gameObject.SetActive(true);
			_panelMenu.gameObject.SetActive(false);
			_panelGallery.gameObject.SetActive(false);
			_panelSpyglass.gameObject.SetActive(false);
			
			// Shows remaining capacity out of 30, so 12 photos gives "18 Photos Left".
			if (m_photos.Count < 30) {
			    _photomode_textmesh0.text = (30-m_photos.Count).ToString()+" Photos Left";
			} else {
			    _photomode_textmesh0.text = "No memory";
			}
		} else if (_mode == CameraMode.Menu) {
			_panelPhotomode.gameObject.SetActive(false);
			_panelMenu.gameObject.SetActive(true);
			_panelGallery.gameObject.SetActive(false);
			_panelSpyglass.gameObject.SetActive(false);
			
			// Motion Vertical feeds x and Motion Horizontal feeds y, matching Turn Y and Turn X
			// below.
			Vector3 motionnow = new Vector3(Input.GetAxis("Motion Vertical"), Input.GetAxis("Motion Horizontal"));
			Vector3 motionjudgment = Vector3.zero;
			for (int i = 0; i < 2; i++) {
				// Gives a ±1 impulse on an axis only on frames where its magnitude grows: going
				// from 0.2 to 0.6 yields 1, but holding 0.6 yields 0.
				motionjudgment[i] = (Mathf.Abs(motionnow[i]) > Mathf.Abs(_menumode_motion_previous[i])) ? Mathf.Sign(motionnow[i]) : 0f;
			}
			_menumode_motion_previous = motionnow;
			_menumode_motion += new Vector3(Input.GetAxis("Turn Y"), Input.GetAxis("Turn X")) + motionjudgment*6f;
			// Past ±5 on y, the selection steps by 1 and y is pushed to 2 on the opposite side, so
			// the next step needs more input. A fresh flick with impulse 6 from 0 gives y = 6,
			// selection + 1, then y = -2. The other axis is halved to damp diagonal input.
			if (_menumode_motion.y < -5f) {
				_menumode_motion.y = 2f;
				_menumode_motion.x *= 0.5f;
				_menumode_selection--;
			} else if (_menumode_motion.y > 5f) {
				_menumode_motion.y = -2f;
				_menumode_motion.x *= 0.5f;
				_menumode_selection++;
			}
			// The x axis uses a tighter ±3 threshold and moves the selection by 2.
			if (_menumode_motion.x < -3f) {
				_menumode_motion.x = 1f;
				_menumode_motion.y *= 0.5f;
				_menumode_selection += 2;
			} else if (_menumode_motion.x > 3f) {
				_menumode_motion.x = -1f;
				_menumode_motion.y *= 0.5f;
				_menumode_selection -= 2;
			}
			// Clamps rather than wraps, so the selection stays within the six tiles.
			if (_menumode_selection < 0) {
				_menumode_selection = 0;
			} else if (_menumode_selection >= 6) {
				_menumode_selection = 5;
			}
			
			// Places the selector at the chosen tile, offset 0.03 along local z.
			_menumode_selector.transform.localPosition = _menumode_tiles[_menumode_selection].transform.localPosition + new Vector3(0f, 0f, 0.03f);
		} else if (_mode == CameraMode.PhotoBrowser) {
			_panelPhotomode.gameObject.SetActive(false);
			_panelMenu.gameObject.SetActive(false);
			_panelGallery.gameObject.SetActive(true);
			_panelSpyglass.gameObject.SetActive(false);
			
	        // With no photos, the gallery shows a black texture and skips input, so
	        // _gallerySelection is left unchanged.
	        if (m_photos.Count == 0) {
		        _galleryBasicRenderer.material.mainTexture = Texture2D.blackTexture;
	        } else {
				Vector3 motionnow = new Vector3(Input.GetAxis("Motion Vertical"), Input.GetAxis("Motion Horizontal"));
				Vector3 motionjudgment = Vector3.zero;
				for (int i = 0; i < 2; i++) {
					motionjudgment[i] = (Mathf.Abs(motionnow[i]) > Mathf.Abs(_menumode_motion_previous[i])) ? Mathf.Sign(motionnow[i]) : 0f;
				}
				_menumode_motion_previous = motionnow;
				// Same stick handling as the menu, but with a stronger impulse of 8, only the y
				// axis moving the selection, and x reset to 0 on each step.
				_menumode_motion += new Vector3(Input.GetAxis("Turn Y"), Input.GetAxis("Turn X")) + motionjudgment*8f;
				if (_menumode_motion.y < -5f) {
					_menumode_motion.y = 2f;
					_menumode_motion.x = 0f;
					_gallerySelection--;
				} else if (_menumode_motion.y > 5f) {
					_menumode_motion.y = -2f;
					_menumode_motion.x = 0f;
					_gallerySelection++;
				}
				// Clamped to 0..Count-1 every frame, which also pulls the selection back after the
				// list shrinks.
				if (_gallerySelection < 0) {
					_gallerySelection = 0;
				}
				if (_gallerySelection >= m_photos.Count) {
					_gallerySelection = m_photos.Count - 1;
				}
				
		        _galleryBasicRenderer.material.mainTexture = m_photos[_gallerySelection].photo;
			}
		} else if (_mode == CameraMode.Spyglass) {
			_panelPhotomode.gameObject.SetActive(false);
			_panelMenu.gameObject.SetActive(false);
			_panelGallery.gameObject.SetActive(false);
			_panelSpyglass.gameObject.SetActive(true);
			
	        if (_spyglass_target == null) {
	        	_spyglass_textmesh.text = string.Empty;
	        } else {
	        // Attributes are shown as truncated percentages, so 0.456 shows 45%; tastiness is
	        // rounded to tenths, so 0.46 shows 5/10. Gender 0 prints M and any other value prints
	        // F.
	        _spyglass_textmesh.text = 
	        	"NAME: Sir "+_spyglass_target.m_heroInfo.name
	        	+ "\nGENDER: "+(_spyglass_target.m_heroInfo.gender == 0 ? "M" : "F")
	        	+ "\nPOPULARITY: "+(int)(_spyglass_target.m_heroInfo.attribute_popularity * 100f)+"%"
	        	+ "\nGREED: "+(int)(_spyglass_target.m_heroInfo.attribute_greed * 100f)+"%"
	        	+ "\nCONFIDENCE: "+(int)(_spyglass_target.m_heroInfo.attribute_confidence * 100f)+"%"
	        	+ "\nGUTS: "+(int)(_spyglass_target.m_heroInfo.attribute_guts * 100f)+"%"
	        	+ "\nSKILL: "+(int)(_spyglass_target.m_heroInfo.attribute_skill * 100f)+"%"
	        	+ "\nPHONE: "+(_spyglass_target.m_heroInfo.pref_phone == Hero.phone_t.mePHONE ? "mePHONE" : "DROID")
	        	+ "\nTASTINESS: "+(int)Mathf.Round(_spyglass_target.m_heroInfo.attribute_tastiness * 10f)+"/10";
	        }
		}
		
		if (_time_textmeshes != null) {
			foreach (TextMesh tm in _time_textmeshes) {
				if (tm) {
					// timeofday is read as minutes: 1530 gives hour (int)(25.5 % 24) = 1 and
					// minute 30, shown as 01:30.
					tm.text = string.Empty + ((int)((Game.timeofday) / 60f % 24f)).ToString("00")
						+ ":" + ((int)((Game.timeofday) % 60)).ToString("00");
				}
			}
		}
		if (_money_textmeshes != null) {
			foreach (TextMesh tm in _money_textmeshes) {
				if (tm) {
					tm.text = "$"+Game.player_money;
				}
			}
		}
	}
	
	public void Use() {
		if (_mode == CameraMode.Default && _shown) {
	        // The long shutter sound plays when the count is a multiple of 10, including the very
	        // first photo.
	        if (m_photos.Count % 10 == 0)
	        {
	            SoundPlayer.playOneShot(Files.Current.photographySounds.camera_long, transform.position, transform);
	        }
	        else
	        {
	            SoundPlayer.playOneShot(Files.Current.photographySounds.camera_short, transform.position, transform);
	        }
	        if (m_photos.Count < 30) {
				// The canvas is hidden during Render so the on-screen panels are not captured in
				// the photo.
				_canvas.gameObject.SetActive(false);
			
		        // A softer flash lights the captured frame; the bright intensity of 4 is applied
		        // only after capture.
		        _light_flash.intensity = 0.7f;
		        _camera.Render();
			
		        Texture2D tex = new Texture2D(_camera.targetTexture.width, _camera.targetTexture.height, TextureFormat.RGB24, false);
		        // ReadPixels copies from the active render target, so the camera's target texture
		        // is made active first; Apply then uploads the pixels.
		        RenderTexture.active = _camera.targetTexture;
		        tex.ReadPixels(new Rect(0, 0, _camera.targetTexture.width, _camera.targetTexture.height), 0, 0);
		        tex.Apply();
			
				PhotoInfo photo = new PhotoInfo();
				photo.photo = tex;
				PhotoScorer.Score(ref photo, _camera);
				m_photos.Add(photo);
				
				_canvas.gameObject.SetActive(true);
				
				float moneygain;
				// Scores against the hero currently in the lair, otherwise the first listed hero,
				// otherwise a default hero record.
				if (Hero.HeroBase.LiveHero != null) {
					// Adventurer in lair
					moneygain = PhotoScorer.ScoreOf(photo, Hero.HeroBase.LiveHero.m_heroInfo);
				} else {
					// No adventurer in lair
					if (Hero.HeroBase.Listing.Count > 0 && Hero.HeroBase.Listing[0] != null) {
						moneygain = PhotoScorer.ScoreOf(photo, Hero.HeroBase.Listing[0].m_heroInfo);
					} else {
						moneygain = PhotoScorer.ScoreOf(photo, new Hero.HeroBase.heroinfo_t());
					}
				}
				bool viral = false;
				// Roughly a 0.3% chance per photo of going viral, which multiplies the payout by a
				// random factor from 7 to 20.
				if (UnityEngine.Random.Range(0f, 100f) < 0.3f) {
					viral = true;
				}
				if (viral) {
					moneygain *= UnityEngine.Random.Range(7f, 20f);
				}
				Game.player_money += moneygain;
				// Money is kept as a whole number after each photo.
				Game.player_money = Mathf.RoundToInt(Game.player_money);
				
				GameObject popupholder = new GameObject();
				MoneyPopup popup = popupholder.AddComponent<MoneyPopup>();
				popup.m_skin = Files.Current.m_skin;
				// The popup uses the rounded gain, so a gain under 0.5 counts as nobody liking the
				// photo.
				if (Mathf.RoundToInt(moneygain) > 0) {
					if (!viral) {
						popup.m_text = "That photo earned $"+Mathf.RoundToInt(moneygain);
					} else {
						popup.m_text = "The photo went viral!\nYou got $"+Mathf.RoundToInt(moneygain);
					}
				} else {
					popup.m_text = "Nobody liked that photo.";
				}
			}
			
			// This flash and the stun below happen on every shot in photo mode, even when memory
			// is full and no photo is stored.
			_light_flash.intensity = 4f;
			
			// Stun heroes
			foreach (Hero.HeroBase adventurer in Hero.HeroBase.Listing) {
				adventurer.ActionFlashStun(transform.position);
			}
		} else if (_mode == CameraMode.Menu && _shown) {
			// Item 2 opens lair editing only when no live hero is present; item 4 invites an
			// adventurer, which also clears every stored photo.
			if (_menumode_selection == 0) {
				_mode = CameraMode.PhotoBrowser;
			} else if (_menumode_selection == 1) {
				_mode = CameraMode.Default;
			} else if (_menumode_selection == 2) {
				if (Hero.HeroBase.HaveLiveHero) {
					GameObject popupholder = new GameObject();
					MoneyPopup popup = popupholder.AddComponent<MoneyPopup>();
					popup.m_skin = Files.Current.m_skin;
					popup.m_text = "Boo! Cannot edit lair\nwhen someone is in it!";
				} else {
					_mode = CameraMode.Lair;
				}
			} else if (_menumode_selection == 3) {
				_controller.ModeChangeToEat();
			} else if (_menumode_selection == 4) {
				if (Lair.LairManagementHack.Active != null && Hero.HeroBase.HaveLiveHero == false) {
					Lair.LairManagementHack.Active.InviteAdventurer();
					_controller.Defang();
					m_photos.Clear();
				}
			} else if (_menumode_selection == 5) {
				Application.Quit();
			}
		}
	}
	
	public CameraMode Mode { get { return _mode; } }
	/// <summary>
	/// Requesting Menu toggles it: entering saves the current mode, and leaving restores it, except
	/// that PhotoBrowser and Lair fall back to Default. For example, Spyglass, Menu, Menu returns
	/// to Spyglass. Any other mode is set directly and leaves the saved mode untouched.
	/// </summary>
	public void SetMode(CameraMode newMode) {
		// exception: CameraMode.Menu
		if (newMode == CameraMode.Menu) {
			if (_mode == CameraMode.Menu) {
				// invert menu mode
				if (_mode_previous == CameraMode.PhotoBrowser) {
					_mode_previous = CameraMode.Default;
				}
				if (_mode_previous == CameraMode.Lair) {
					_mode_previous = CameraMode.Default;
				}
				_mode = _mode_previous;
			} else {
				// set if not menu
				_mode_previous = _mode;
				_mode = CameraMode.Menu;
			}
		} else {
			// set mode
			_mode = newMode;
		}
	}
	public void SetShown(bool shown) {
		_shown = shown;
	}
	public void SetSpyglassTarget(Hero.HeroBase newTarget) {
		_spyglass_target = newTarget;
	}
}
}
