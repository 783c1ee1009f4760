/*
 * First-person controller for the player, who holds a camera phone and can switch into a monster
 * mode that attacks and eats heroes. Update runs once per frame in a fixed order. It reads input,
 * turns the view, opens or resolves context menus, picks the phone's mode and pose, then handles
 * melee attacks. FixedUpdate drives movement through a delegate state machine. Each state writes
 * the state for the next physics step. Axis input is latched through _inputUsed, so an axis press
 * seen in Update survives until FixedUpdate has used it. Button input is refreshed every frame.
 */
using UnityEngine;
using Hero;

namespace Photography
{
  [RequireComponent(typeof(CharacterController))]
  public class PlayerController : MonoBehaviour
  {
    private      CharacterController            _characterController;
    private      Rigidbody                      _rigidbody;
    private      Transform                      _headTransform;
    private      Camera                         _headCamera;
    /// <summary>
    /// The floor detector's HasCollision decides grounding and jumping. The chest detector's bounds
    /// set the heights of the wall-check rays.
    /// </summary>
    private      CollisionDetector              _floorDetector;
    private      CollisionDetector              _chestDetector;
    private      CameraItem                     _cameraphone;
    private      Hero.ContextMenu               _contextMenu;
    /// <summary>
    /// Set by ModeChangeToEat and cleared by Defang. It changes when a context menu may open and
    /// what cancels it.
    /// </summary>
    private      bool                           _monsterMode                    = false;
    
    /// <summary>
    /// Component x is horizontal motion, y is Jump and z is vertical motion. Press holds the sign
    /// of an axis when its magnitude grew since the last read, and 0 otherwise. For example, 0.2
    /// rising to 0.6 gives 1, and 0.2 changing to -0.6 gives -1.
    /// </summary>
    private      Vector3                        _storedInputAxis                = Vector3.zero;
    private      Vector3                        _storedInputAxisPrevious        = Vector3.zero;
    private      Vector3                        _storedInputAxisPress           = Vector3.zero;

    private      Vector3                        _storedInputTurn                = Vector3.zero;
    /// <summary>
    /// Components are 0 Shoot, 1 Aim, 2 Menu and 3 Crawl. The Previous and Press fields follow the
    /// same edge rule as the axes.
    /// </summary>
    private      Vector4                        _storedInputButton              = Vector4.zero;
    private      Vector4                        _storedInputButtonPrevious      = Vector4.zero;
    private      Vector4                        _storedInputButtonPress         = Vector4.zero;

    private      Vector3                        _headRotation                   = Vector3.zero;
    /// <summary>
    /// The camera field of view is this base value plus the offset. The base is blended in
    /// UpdateCameraItemHandling and the offset in UpdateAttackHandling.
    /// </summary>
    private      blender_t                      _headFieldOfView;
    private      blender_t                      _headFieldOfViewOffset;
    /// <summary>
    /// _viewPunch is the decaying target kick, _viewPunchActual chases it, and _viewPunchAngle
    /// keeps growing to spin part of the kick around the view axis.
    /// </summary>
    protected    Vector3                        _viewPunch                      = Vector3.zero;
    protected    Vector3                        _viewPunchActual                = Vector3.zero;
    protected    float                          _viewPunchAngle                 = 0.0f;

    /// <summary>
    /// Target pose of the phone, blended toward each frame in UpdateCameraItemHandling.
    /// </summary>
    private      blender3_t                     _phonePosition;
    private      blenderQ_t                     _phoneRotation;

    [SerializeField] private MovementSettings   m_moveSettings                  = new MovementSettings();
    [SerializeField] private CameraSettings     m_cameraSettings                = new CameraSettings();
    [SerializeField] public  PrefabListing      m_prefabListing                 = new PrefabListing();
    [SerializeField] public  SoundListing       m_soundListing                  = new SoundListing();
    
    /// <summary>
    /// Set true by FixedUpdate. While it is false, UpdateInput keeps the last axis values and press
    /// edges so a physics step cannot miss them.
    /// </summary>
    private          bool                       _inputUsed                      = false;
    private          float                      _footstepTimer                  = 0.0f;
    /// <summary>
    /// The last spyglass hero and the time since the ray last hit it. The phone keeps showing that
    /// hero for up to 2 seconds.
    /// </summary>
    private          HeroBase                   _saved_hero;
    private          float                      _saved_timer;

    /// <summary>
    /// Runs from 0 to 1 while MoveState_QuickEat lerps from the start pose to the pose behind
    /// _quickeat_target.
    /// </summary>
    private          float                      _quickeat_blender               = 0.0f;
    private          Vector3                    _quickeat_position_start;
    private          Quaternion                 _quickeat_rotation_start;
    private          Vector3                    _quickeat_position;
    private          Quaternion                 _quickeat_rotation;
    private          HeroBase                   _quickeat_target;

    void Start()
    {
      GetComponentReferences();
    }
    
    /// <summary>
    /// Fills only references that are still null. It runs from Start, Update and FixedUpdate. The
    /// camera is looked up only once the "Camera" child has been found.
    /// </summary>
    void GetComponentReferences()
    {
      if(_characterController==null)  _characterController  = GetComponent<CharacterController>();
      if(_rigidbody==null)            _rigidbody            = GetComponent<Rigidbody>();
      if(_headTransform==null)        _headTransform        = transform.FindChild("Camera");
      if(_headCamera==null&&_headTransform!=null)     _headCamera     = _headTransform.GetComponent<Camera>();
      if(_floorDetector==null)        _floorDetector        = transform.FindChild("FloorDetector").GetComponent<CollisionDetector>();
      if(_chestDetector==null)        _chestDetector        = transform.FindChild("ChestDetector").GetComponent<CollisionDetector>();
      if(_cameraphone==null)          _cameraphone          = transform.FindChild("CameraPhone").GetComponent<CameraItem>();
    }

    #region Update Code
    /// <summary>
    /// Input must come first so every later handler sees this frame's buttons. The context menu
    /// runs before the phone, so a Shoot press that opens or confirms a menu still reaches
    /// _cameraphone.Use() in the same frame.
    /// </summary>
    void Update()
    {
      UpdateInput();
      UpdateCameraTurning();
      UpdateContextMenuHandling();
      UpdateCameraItemHandling();
      UpdateAttackHandling();
      
      GetComponentReferences();
    }

    #region PlayerControl Code
    void UpdateInput()
    {
      // Cursor lock and visibility are reapplied every frame.
      Cursor.lockState  = CursorLockMode.Locked;
      Cursor.visible    = false;

      if(_inputUsed)
      {
        _storedInputAxisPrevious    = _storedInputAxis;

        _storedInputAxis            = new Vector3(Input.GetAxis("Motion Horizontal"),Input.GetAxis("Jump"),Input.GetAxis("Motion Vertical"));
        _storedInputTurn            = new Vector3((Input.GetAxis("Turn Y")),(Input.GetAxis("Turn X")),0.0f);

        if(_cameraphone!=null)
        {
          if(_cameraphone.Mode==CameraMode.Menu||_cameraphone.Mode==CameraMode.PhotoBrowser)
          {
            // Turning is cut to 10% while the phone menu, the photo browser or a context menu is
            // open. The two cuts stack to 1%.
            _storedInputTurn *= 0.1f;
          }
        }
        if(_contextMenu!=null)
        {
          _storedInputTurn *= 0.1f;
        }

        for(int i=0;i<3;i++)  _storedInputAxisPress[i]    = Mathf.Abs(_storedInputAxis[i])>Mathf.Abs(_storedInputAxisPrevious[i])?(Mathf.Sign(_storedInputAxis[i])):0.0f;

        _inputUsed                        = false;
      }

      _storedInputButtonPrevious  = _storedInputButton;
      _storedInputButton          = new Vector4(Input.GetAxis("Shoot"),Input.GetAxis("Aim"),Input.GetAxis("Menu"),Input.GetAxis("Crawl"));

      for(int i=0;i<4;i++)  _storedInputButtonPress[i]  = Mathf.Abs(_storedInputButton[i])>Mathf.Abs(_storedInputButtonPrevious[i])?(Mathf.Sign(_storedInputButton[i])):0.0f;
    }

    void UpdateCameraTurning()
    {
      if(!_headTransform)
      {
        return;
      }

      // The angle grows by 180 degrees per second, so the rotated half of the punch circles around
      // the view axis.
      _viewPunchAngle     += 180.0f*Time.deltaTime;
      Vector3 viewPunchDelta      = _viewPunch - _viewPunchActual;
      // The step is at least half the remaining gap, or the whole gap when that is under 25*dt.
      // With a gap of 10 and dt 0.02 the step is max(5, 0.5) = 5. With a gap of 0.4 the step is
      // max(0.2, 0.4) = 0.4, which snaps.
      float movedis               = Mathf.Max(viewPunchDelta.magnitude/2.0f,Mathf.Min(viewPunchDelta.magnitude,25.0f*Time.deltaTime));
      if(movedis>0.0f)    _viewPunchActual   += viewPunchDelta.normalized * movedis;

      viewPunchDelta      = _viewPunch;
      // The target punch itself decays toward zero by at most 25 per second.
      movedis             = Mathf.Min(viewPunchDelta.magnitude,25.0f*Time.deltaTime);
      if(movedis>0.0f)    _viewPunch         -= viewPunchDelta.normalized * movedis;

      //turningcode
      transform.rotation      *= Quaternion.Euler(0.0f,_storedInputTurn.y,0.0f);
      // Yaw turns the whole body, while pitch lives on the head and is clamped to ±100. Yaw input
      // also adds roll: a turn of 10 adds 3.5 at the default 0.35. Roll is capped at maxRoll, then
      // reduced by derollSpeed*dt each frame, for example 60*0.02 = 1.2.
      _headRotation.x         -= _storedInputTurn.x;
      _headRotation.x          = Mathf.Clamp(_headRotation.x,-100.0f,100.0f);
      _headRotation.z         += _storedInputTurn.y * m_cameraSettings.rollTurnAmount;
      _headRotation.z          = Mathf.Min(m_cameraSettings.maxRoll,Mathf.Abs(_headRotation.z))*Mathf.Sign(_headRotation.z);
      _headRotation.z         -= Mathf.Min(Mathf.Abs(_headRotation.z),m_cameraSettings.derollSpeed*Time.deltaTime)*Mathf.Sign(_headRotation.z);

      // Half of the punch is spun by _viewPunchAngle and half is applied straight, which makes the
      // kick wobble.
      Vector3 _headRot        = _headRotation + Quaternion.Euler(0.0f,0.0f,_viewPunchAngle)*_viewPunchActual*0.5f+_viewPunchActual*0.5f;
      _headTransform.localRotation     = Quaternion.Euler(_headRot);
    }

    /// <summary>
    /// A menu opens only when none is open. It is blocked by the phone menu and photo browser.
    /// Outside monster mode, holding Aim blocks it. In monster mode it needs Aim held and the phone
    /// Hidden.
    /// </summary>
    void UpdateContextMenuHandling()
    {
      if(_contextMenu==null)
      {
        bool cangetcontext = true;
        if(_cameraphone)
        {
          if(_cameraphone.Mode==CameraMode.Menu||_cameraphone.Mode==CameraMode.PhotoBrowser)
          {
            cangetcontext = false;
          }
        }
        if(_monsterMode)
        {
          if(_storedInputButton[1]<0.5f||_cameraphone.Mode!=CameraMode.Hidden)
          {
            cangetcontext = false;
          }
        }
        if(!_monsterMode&&_storedInputButton[1]>0.5f)
        {
          cangetcontext = false;
        }

        if(cangetcontext)
        {
          if(_storedInputButtonPress[0]>0.5f)
          {
            RaycastHit hit;
            // A 20-unit ray on layers 9, 11 and 13, written as a bit mask.
            if(Physics.Raycast(new Ray(_headTransform.position,_headTransform.forward),out hit,20.0f,(1<<9)|(1<<11)|(1<<13)))
            {
              GameObject menuPrefab   = (GameObject)Instantiate(m_prefabListing.contextMenu,hit.point,Quaternion.identity);
              _contextMenu            = menuPrefab.GetComponent<Hero.ContextMenu>();
              _contextMenu.BuildContext(hit,this);
            }
          }
        }
      }
      else
      {
        // While a menu is open, the body is yawed each frame to face it.
        transform.rotation  = Quaternion.Euler(0.0f,Mathf.Atan2(_contextMenu.transform.position.x-transform.position.x,_contextMenu.transform.position.z-transform.position.z)*Mathf.Rad2Deg,0.0f);
        // Shoot confirms the menu. Aim or Menu presses, or releasing Aim in monster mode, dismiss
        // it. Either way the controller drops its reference.
        if(_storedInputButtonPress[0]>0.5f)
        {
          _contextMenu.MarkUse();
          _contextMenu  = null;
        }
        else if(_storedInputButtonPress[1]>0.5f||_storedInputButtonPress[2]>0.5f||(_monsterMode&&_storedInputButton[1]<0.5f))
        {
          _contextMenu.MarkUnused();
          _contextMenu  = null;
        }
      }
    }

    /// <summary>
    /// Chooses the phone mode from the buttons and from what the view ray hits. It then blends the
    /// phone pose and the base field of view toward targets picked by that mode.
    /// </summary>
    void UpdateCameraItemHandling()
    {
      if(!_cameraphone||!_headCamera)
      {
        return;
      }

      if(_storedInputButtonPress[2]>0.5f)
      {
        _cameraphone.SetMode(CameraMode.Menu);
      }

      if(_storedInputButtonPress[0]>0.5f)
      {
        _cameraphone.Use();
        // In monster mode, a Shoot press without Aim puts a Default phone into Hidden.
        if(IsMonster&&_storedInputButton[1]<0.5f&&_cameraphone.Mode==CameraMode.Default)
        {
          _cameraphone.SetMode(CameraMode.Hidden);
        }
      }

      HeroBase       spyglass_target       = null;
      // No spyglass ray is cast while a context menu is open, so only the saved hero can keep the
      // spyglass active.
      if(_contextMenu==null)
      {
        RaycastHit       hit;
        if(Physics.Raycast(new Ray(_headTransform.position,_headTransform.forward),out hit,20.0f,(1<<9)|(1<<11)|(1<<13)))
        {
          if(hit.rigidbody)
          {
            spyglass_target = HeroBase.GetHero(hit.rigidbody.transform);
          }
        }
      }

      // A live target resets the 2-second grace timer. Without one, the saved hero is still shown
      // until the timer passes 2 seconds.
      if(spyglass_target!=null||_saved_hero!=null)
      {
        if(spyglass_target!=null)
        {
          _cameraphone.SetSpyglassTarget(spyglass_target);
          _saved_hero = spyglass_target;
          _saved_timer        = 0.0f;
        }
        else
        {
          _cameraphone.SetSpyglassTarget(_saved_hero);
          _saved_timer       += Time.deltaTime;
          if(_saved_timer>2.0f)
          {
            _saved_hero = null;
          }
        }

        // Only Default and Spyglass swap automatically. Menu, PhotoBrowser and Hidden are left
        // alone.
        if(_cameraphone.Mode==CameraMode.Default)
        {
          _cameraphone.SetMode(CameraMode.Spyglass);
        }
      }
      else
      if(_cameraphone.Mode==CameraMode.Spyglass)
      {
        _cameraphone.SetMode(CameraMode.Default);
      }

      // Every pose is offset by nearClipPlane+0.05 along the head axes, so the phone sits just
      // beyond the near clip plane.
      if(_cameraphone.Mode!=CameraMode.Menu&&_cameraphone.Mode!=CameraMode.PhotoBrowser)
      {
        if(_cameraphone.Mode==CameraMode.Hidden)
        {
          _headFieldOfView.m_end          = 80.0f;
          _phonePosition.m_end            = _headTransform.transform.position + (_headTransform.forward*0.7f-_headTransform.up*2.0f)*(_headCamera.nearClipPlane+0.05f);
          _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(0.0f,-90.0f,90.0f);
          _cameraphone.SetShown(true); 
        }
        else
        if(_storedInputButton[1]>0.5f)
        {
          // Aiming narrows the field of view to 50, holds the phone straight ahead, and leaves
          // spyglass mode.
          _headFieldOfView.m_end          = 50.0f;
          _phonePosition.m_end            = _headTransform.transform.position + _headTransform.forward*(_headCamera.nearClipPlane+0.05f);
          _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(90.0f,180.0f,0.0f);
          _cameraphone.SetShown(true); 

          if(_cameraphone.Mode==CameraMode.Spyglass)
          {
            _cameraphone.SetMode(CameraMode.Default);
          }
        }
        else
        if(spyglass_target!=null||_saved_hero!=null)
        {
          _headFieldOfView.m_end          = 80.0f;
          _phonePosition.m_end            = _headTransform.transform.position + (_headTransform.forward+_headTransform.right*0.5f)*(_headCamera.nearClipPlane+0.05f);
          _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(0.0f,-70.0f,90.0f);
          _cameraphone.SetShown(true); 
        }
        else
        {
          _headFieldOfView.m_end          = 80.0f;
          _phonePosition.m_end            = _headTransform.transform.position + (_headTransform.forward-_headTransform.up)*(_headCamera.nearClipPlane+0.05f);
          _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(90.0f,180.0f,0.0f);
          _cameraphone.SetShown(false);
        }
      }
      else
      if(_cameraphone.Mode==CameraMode.Menu)
      {
        _headFieldOfView.m_end          = 70.0f;
        _phonePosition.m_end            = _headTransform.transform.position + _headTransform.forward*(_headCamera.nearClipPlane+0.05f);
        _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(0.0f,-90.0f,90.0f);
        _cameraphone.SetShown(true); 
      }
      else
      if(_cameraphone.Mode==CameraMode.PhotoBrowser)
      {
        _headFieldOfView.m_end          = 60.0f;
        _phonePosition.m_end            = _headTransform.transform.position + _headTransform.forward*(_headCamera.nearClipPlane+0.05f);
        _phoneRotation.m_end            = _headTransform.rotation * Quaternion.Euler(90.0f,180.0f,0.0f);
        _cameraphone.SetShown(true); 
      }
      // The blenders are seeded from the phone's actual transform before SmoothDamp. The result is
      // then written back.
      _phonePosition.m_current      = _cameraphone.transform.position;
      _phoneRotation.m_current      = _cameraphone.transform.rotation;
      _phonePosition.SmoothDamp(0.25f);
      _phoneRotation.SmoothDamp(0.25f);
      _cameraphone.transform.position   = _phonePosition.m_current;
      _cameraphone.transform.rotation   = _phoneRotation.m_current;

      // The offset is removed before blending the base and added back afterwards, so this blend
      // moves only the base part.
      _headFieldOfView.m_current      = _headCamera.fieldOfView - _headFieldOfViewOffset.m_current;
      _headFieldOfView.SmoothDamp(0.25f);
      _headCamera.fieldOfView         = _headFieldOfView.m_current + _headFieldOfViewOffset.m_current;
    }

    /// <summary>
    /// Runs only while the phone is Hidden, which is monster mode.
    /// </summary>
    void UpdateAttackHandling()
    {
      if(!_cameraphone||_cameraphone.Mode!=CameraMode.Hidden)
      {
        return;
      }

      _headFieldOfViewOffset.m_end    = 0.0f;
      if(_storedInputButton[1]>0.5f)
      {
        // Holding Aim targets an offset of -30, so the default 80 becomes 50.
        _headFieldOfViewOffset.m_end  = -30.0f;
      }
      else
      if(_storedInputButtonPress[0]>0.5f)
      {
        RaycastHit  hit    = new RaycastHit();
        HeroBase    target = null;
        // Melee reach is a 4-unit ray on the same layers as the context menu.
        if(_contextMenu==null&&Physics.Raycast(new Ray(_headTransform.position,_headTransform.forward),out hit,4.0f,(1<<9)|(1<<11)|(1<<13)))
        {
          if(hit.rigidbody)
          {
            target = HeroBase.GetHero(hit.rigidbody.transform);
          }
        }
        if(target!=null)
        {
          // Each hit deals 20 damage and pushes the body along the view. A hero driven below -100
          // health is eaten at once.
          target.OnDamaged(20.0f,_headTransform.position);
          hit.rigidbody.AddForceAtPosition((_headTransform.forward*200.0f),hit.point);

          if(target.Health<-100.0f)
          {
            Eat(target);
          }
        }

        // The kick always has positive x between 3 and 4, y between -10 and 10, and z of 0, and is
        // scaled to length 4. For example, x 0.5 and y 0.5 give (3.5, 5), which becomes about
        // (2.29, 3.28).
        Vector3 randvec = Random.onUnitSphere;
        randvec.z=0.0f;
        randvec.x=Mathf.Abs(randvec.x)+3.0f;
        randvec.y=randvec.y*10.0f;
        PunchView(randvec.normalized*4.0f);
      }
      // The offset is seeded as the camera field of view minus the base, then blended faster
      // (0.05) than the base (0.25).
      _headFieldOfViewOffset.m_current    = _headCamera.fieldOfView - _headFieldOfView.m_current;
      _headFieldOfViewOffset.SmoothDamp(0.05f);
    }
    #endregion
    #endregion

    #region FixedUpdate Code
    /// <summary>
    /// A null state falls back to Movestate_Normal. The state run here chooses the delegate for the
    /// next step.
    /// </summary>
    void FixedUpdate()
    {
      GetComponentReferences();

      //Check motion state
      if(motion_state==null)
      {
        motion_state    = new StateDelegate(Movestate_Normal);
      }
      StateDelegate nextstate;
      motion_state(out nextstate);
      motion_state    = nextstate;

      // Lets the next Update read fresh axis values.
      _inputUsed      = true;
    }
    #endregion

    #region
    public delegate void    StateDelegate(out StateDelegate nextState);

    StateDelegate           motion_state;

    /// <summary>
    /// Casts 4 rays along transform.right times in_direction, at heights from the bottom of the
    /// chest bounds up to halfway above its center. The factor (i/4-0.5)*2 gives -1, -0.5, 0 and
    /// 0.5. A wall counts when at least 2 rays hit within 1.3 units, and its normal is the
    /// normalized sum of the hit normals.
    /// </summary>
    bool Movecheck_Wall(float in_direction,out Vector3 out_wallnormal)
    {
      Vector3 normalsum               = Vector3.zero;
      int     hitcount                = 0;
      for(int i=0;i<4;i++)
      {
        Bounds      chestbounds       = _chestDetector.TriggerCollider.bounds;
        Vector3     origin            = transform.position;
        origin.y                      = chestbounds.center.y + chestbounds.extents.y*(i/4.0f-0.5f)*2.0f;
        Vector3     direction         = transform.right * in_direction;
        RaycastHit  hit;
        if(Physics.Raycast(new Ray(origin,direction),out hit,1.3f))
        {
          hitcount++;
          normalsum                  += hit.normal;
        }
      }
      if(hitcount>=2)
      {
        out_wallnormal                = normalsum.normalized;
        return true;
      }
      out_wallnormal                  = Vector3.zero;
      return false;
    }

    /// <summary>
    /// The input is clamped to length 1, so a diagonal (1,1) becomes about (0.707, 0.707). It is
    /// rotated by the body and scaled by dt*runSpeed. In FixedUpdate, Time.deltaTime is the fixed
    /// step, so 300 at 0.02 gives 6 units per second.
    /// </summary>
    void Movestate_Normal(out StateDelegate nextState)
    {
      Vector3 velo                    = _rigidbody.velocity;
      Vector3 movedir                 = _storedInputAxis;
      Vector2 movedir_2f              = new Vector2(movedir.x,movedir.z);
      movedir_2f                      = movedir_2f.normalized*Mathf.Min(movedir_2f.magnitude,1.0f);
      Vector3 outputvelo              = transform.rotation * new Vector3(movedir_2f.x,0.0f,movedir_2f.y) * Time.deltaTime * m_moveSettings.runSpeed;  
      // The jump axis also counts toward the 0.5 threshold. The timer subtracts 0.4 per step and
      // is capped at 0.4 after each step.
      if(movedir.magnitude>0.5f&&_floorDetector.HasCollision)
      {
        _footstepTimer               += Time.deltaTime;
        if(_footstepTimer>0.4f)
        {
          SoundPlayer.playOneShot(m_soundListing.footstep[Random.Range(0,m_soundListing.footstep.Length)],transform.position,transform);
          _footstepTimer              = Mathf.Min(0.4f,_footstepTimer-0.4f);
        }
      }

      //jump check
      if(_storedInputAxisPress.y>0.5f)
      {
        // A wall to the right is tried first, then one to the left, then the floor. Each
        // successful jump zeroes the press so it fires once.
        Vector3 wallnormal;
        if(Movecheck_Wall(1.0f,out wallnormal))
        {
          _storedInputAxisPress.y         = 0.0f;

          // The jump pushes away from the wall, tilted by half the move direction. With no input,
          // normalized gives zero and the push follows the wall normal alone.
          Vector3       newnormal         = wallnormal + outputvelo.normalized*0.5f;
          velo                            = newnormal.normalized*m_moveSettings.jumpSpeed;
          velo.y                          = m_moveSettings.jumpSpeed;
        }
        else
        if(Movecheck_Wall(-1.0f,out wallnormal))
        {
          _storedInputAxisPress.y         = 0.0f;

          velo                            = (wallnormal + outputvelo.normalized*0.5f).normalized*m_moveSettings.jumpSpeed;
          velo.y                          = m_moveSettings.jumpSpeed;
        }
        else
        if(_floorDetector.HasCollision)
        {
          _storedInputAxisPress.y         = 0.0f;
          velo.y                          = m_moveSettings.jumpSpeed;
        }
      }

      //move body
      if(_floorDetector.HasCollision)
      {
        // On the ground, horizontal velocity is replaced outright. The cap compares it with
        // runSpeed itself, not the dt-scaled speed.
        velo.x                            = outputvelo.x;
        velo.z                            = outputvelo.z;

        Vector2  speedlimit               = new Vector2(velo.x,velo.z);
        if(speedlimit.magnitude>m_moveSettings.runSpeed)
        {
          speedlimit                      = speedlimit.normalized * m_moveSettings.runSpeed;
          velo.x                          = speedlimit.x;
          velo.z                          = speedlimit.y;
        }
      }
      else
      {
        //increase air velocity
        Vector2  speedlimit               = new Vector2(velo.x,velo.z);
        // In the air, input only adds acceleration while horizontal speed is below runSpeed. Speed
        // is then clamped to runSpeed.
        if(speedlimit.magnitude<m_moveSettings.runSpeed)
        {
          outputvelo                      = transform.rotation * new Vector3(movedir_2f.x,0.0f,movedir_2f.y);
          velo.x                         += outputvelo.x*Time.deltaTime*m_moveSettings.airRunAcceleration;
          velo.z                         += outputvelo.z*Time.deltaTime*m_moveSettings.airRunAcceleration;
        }

        speedlimit                        = new Vector2(velo.x,velo.z);
        if(speedlimit.magnitude>m_moveSettings.runSpeed)
        {
          speedlimit                      = speedlimit.normalized * m_moveSettings.runSpeed;
          velo.x                          = speedlimit.x;
          velo.z                          = speedlimit.y;
        }
      }

      _rigidbody.velocity       = velo;

      //bound position
      if(Lair.Map.Current!=null)
      {
        Vector3         pos     = transform.position;
        // Keeps the body inside the map. For example, Width 10 allows x from 0 to 19.
        pos.x                   = Mathf.Max(0.0f,Mathf.Min((Lair.Map.Current.Width-0.5f)*2.0f,pos.x));
        pos.z                   = Mathf.Max(0.0f,Mathf.Min((Lair.Map.Current.Height-0.5f)*2.0f,pos.z));
        transform.position      = pos;
      }

      nextState                 = new StateDelegate(Movestate_Normal);
    }

    /// <summary>
    /// Each step re-aims at 0.8 units behind the target. Because forward has length 1, todir is
    /// always 0.8 long, so the blender grows by dt*12.5. At 0.02 that is 4 steps. If the target is
    /// gone, it returns to normal movement.
    /// </summary>
    void MoveState_QuickEat(out StateDelegate nextState)
    {
      if(_quickeat_target!=null)
      {
        _rigidbody.velocity             = Vector3.zero;
        _quickeat_position              = _quickeat_target.transform.position - _quickeat_target.transform.forward*0.8f;
        Vector3         todir           = _quickeat_target.transform.position - _quickeat_position;
        _quickeat_rotation              = Quaternion.Euler(0.0f,Mathf.Atan2(todir.x,todir.z)*Mathf.Rad2Deg,0.0f);
        _quickeat_blender              += Time.deltaTime*(10.0f/todir.magnitude);
        transform.position              = Vector3.Lerp(_quickeat_position_start,_quickeat_position,_quickeat_blender);
        transform.rotation              = Quaternion.Slerp(_quickeat_rotation_start,_quickeat_rotation,_quickeat_blender);

        //bound position
        if(Lair.Map.Current!=null)
        {
          Vector3       pos             = transform.position;
          pos.x                         = Mathf.Max(0.0f,Mathf.Min((Lair.Map.Current.Width-0.5f)*2.0f,pos.x));
          pos.z                         = Mathf.Max(0.0f,Mathf.Min((Lair.Map.Current.Height-0.5f)*2.0f,pos.z));
          transform.position            = pos;
        }

        if(_quickeat_blender>=1.0f)
        {
          QuickEatFinish(_quickeat_target);
          nextState                     = new StateDelegate(Movestate_Normal);
        }
        else
        {
          nextState                     = new StateDelegate(MoveState_QuickEat);
        }
      }
      else
      {
        nextState                       = new StateDelegate(Movestate_Normal);
      }
    }
    #endregion

    #region Actions
    /// <summary>
    /// Hides the phone, which is what lets UpdateAttackHandling run.
    /// </summary>
    public void ModeChangeToEat()
    {
      _monsterMode      = true;
      _cameraphone.SetMode(CameraMode.Hidden);
    }

    public bool         IsMonster
    {
      get
      {
        return _monsterMode;
      }
    }

    public void Defang()
    {
      _monsterMode      = false;
      _cameraphone.SetMode(CameraMode.Default);
    }

    /// <summary>
    /// Kicks add up, but their total is capped at length 180.
    /// </summary>
    public void PunchView(Vector3 n_punchVal)
    {
      _viewPunch      += n_punchVal;
      if(_viewPunch.sqrMagnitude>180.0f*180.0f)
      {
        _viewPunch    = _viewPunch.normalized * 180.0f;
      }
    }

    public void Eat(HeroBase hero)
    {
      // Health rises by the hero's tastiness times 180, and the hero object is destroyed.
      Game.player_health += hero.m_heroInfo.attribute_tastiness * 180.0f;
      Destroy(hero.gameObject);
    }

    /// <summary>
    /// Switches into monster mode and replaces motion_state directly. The lunge starts on the next
    /// FixedUpdate.
    /// </summary>
    public void QuickEat(HeroBase hero)
    {
      ModeChangeToEat();
      _quickeat_position          = hero.transform.position - hero.transform.forward*0.8f;
      Vector3   todir             = hero.transform.position - _quickeat_position;
      _quickeat_rotation          = Quaternion.Euler(0.0f,Mathf.Atan2(todir.x,todir.z)*Mathf.Rad2Deg,0.0f);
      _quickeat_position_start    = transform.position;
      _quickeat_rotation_start    = transform.rotation;
      _quickeat_blender           = 0.0f;
      _quickeat_target            = hero;
      motion_state                = new StateDelegate(MoveState_QuickEat);
    }

    void QuickEatFinish(HeroBase hero)
    {
      // Snaps to the final pose and deals 14 hits of 1 damage before eating. A hero already
      // destroyed is skipped.
      if(hero)
      {
        transform.position        = hero.transform.position - hero.transform.forward*0.8f;
        Vector3   todir           = hero.transform.position - transform.position;
        transform.rotation        = Quaternion.Euler(0.0f,Mathf.Atan2(todir.x,todir.z)*Mathf.Rad2Deg,0.0f);
        for(int i=0;i<14;i++)
        {
          hero.OnDamaged(1.0f,_headTransform.position);
        }
        Eat(hero);
      }
    }
    #endregion

    #region Settings
    [System.Serializable]
    public class MovementSettings
    {
      /// <summary>
      /// runSpeed is multiplied by the step time on the ground but is used unscaled as the speed
      /// cap.
      /// </summary>
      public float                runSpeed                = 300.0f;
      public float                jumpSpeed               = 8.0f;
      public float                airRunAcceleration      = 2.0f;
    }

    [System.Serializable]
    public class CameraSettings
    {
      public float                rollTurnAmount          = 0.35f;
      public float                maxRoll                 = 30.0f;
      public float                derollSpeed             = 60.0f;
    }

    [System.Serializable]
    public class PrefabListing
    {
      public GameObject           contextMenu;
    }

    [System.Serializable]
    public class SoundListing
    {
      public AudioClip[]          footstep;
    }
    #endregion
  }
}
