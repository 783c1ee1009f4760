/*
 * Awake assembles the whole scene in one pass. It creates a Files registry and an inactive Prefabs
 * root holding the tile, blood, context menu and hero templates. It then builds the map, the sky
 * light, the player with a head camera and a camera phone, and the lair editor's hidden camera. A
 * LairManagementHack is wired to these, followed by the traps, photo bonus, starvation counter and
 * credits. Child, Box, Detector, Text and Silence are small builders it calls repeatedly.
 */
using UnityEngine;
using Hero;
using Lair;
using Photography;

// The start: builds in code what the game's scene holds and sets it going.
// Art and sound are blank placeholders: no meshes, silent clips, a plain skin.
public class GameStart : MonoBehaviour
{
  void Awake()
  {
    Files         files         = new GameObject("Files").AddComponent<Files>();
    GameObject    prefabs       = new GameObject("Prefabs");
    // Templates under this inactive root stay inactive, so their components don't run and their
    // colliders stay out of physics; a copy made with Instantiate and no parent keeps its own
    // active flag, so it is live.
    prefabs.SetActive(false);

    // prefabs
    GameObject    tile          = Child(prefabs.transform,"Tile",Vector3.zero);
    tile.AddComponent<Tile_InGame>();
    // Floor slab of 2 by 2, matching AIMap's 2-unit grid; its top is at y 0 because the
    // 1-unit-tall box is centred at -0.5.
    Box(tile,new Vector3(0.0f,-0.5f,0.0f),new Vector3(2.0f,1.0f,2.0f),false);
    GameObject    rock          = Child(tile.transform,"Rock",Vector3.zero);
    rock.layer                  = 13;
    // The rock stands on the slab from y 0 to 6; Tile_InGame switches it on and off.
    Box(rock,new Vector3(0.0f,3.0f,0.0f),new Vector3(2.0f,6.0f,2.0f),false);

    GameObject    blood         = Child(prefabs.transform,"Blood",Vector3.zero);
    blood.AddComponent<BloodSplotch>();

    GameObject    menu          = Child(prefabs.transform,"ContextMenu",Vector3.zero);
    menu.AddComponent<Hero.ContextMenu>();

    GameObject    hero          = Child(prefabs.transform,"Hero",Vector3.zero);
    Rigidbody     heroBody      = hero.AddComponent<Rigidbody>();
    heroBody.mass               = 70.0f;
    heroBody.freezeRotation     = true;
    hero.AddComponent<HeroBase>().m_prefabInfo.bloodSplatter = blood;
    GameObject    heroCollision = Child(hero.transform,"Collision",Vector3.zero);
    heroCollision.layer         = 9;
    // A 2-tall box centred on the hero spans local y -1 to 1, so the floor detector below sits at
    // its feet.
    Box(heroCollision,Vector3.zero,new Vector3(0.8f,2.0f,0.8f),false);
    Detector(hero.transform,"FloorDetector",new Vector3(0.0f,-1.0f,0.0f),new Vector3(0.6f,0.2f,0.6f));
    Detector(hero.transform,"ChestDetector",new Vector3(0.0f,0.3f,0.0f),new Vector3(0.8f,1.0f,0.8f));
    GameObject    model         = Child(hero.transform,"Model",Vector3.zero);
    model.AddComponent<Animation>();
    GameObject    pelvis        = Child(model.transform,"Bip001 Pelvis",Vector3.zero);
    pelvis.layer                = 9;
    Box(pelvis,Vector3.zero,new Vector3(0.6f,0.6f,0.4f),false);
    GameObject    head          = Child(model.transform,"polyHead",new Vector3(0.0f,0.7f,0.0f));
    head.AddComponent<SkinnedMeshRenderer>();
    Child(head.transform,"HeadPoint",new Vector3(0.0f,0.1f,0.0f));

    files.tilePrefab                          = tile;
    files.maleHeroPrefab                      = hero;
    files.photographySounds.camera_short      = Silence("camera_short",0.3f);
    files.photographySounds.camera_long       = Silence("camera_long",1.0f);
    files.m_skin                              = ScriptableObject.CreateInstance<GUISkin>();

    // the lair
    new GameObject("Map").AddComponent<Map>();
    Light         sky           = new GameObject("SkyLight").AddComponent<Light>();
    sky.type                    = LightType.Directional;

    // the player
    GameObject    player        = new GameObject("Player");
    player.transform.position   = new Vector3(2.5f,1.0f,2.5f);
    player.AddComponent<Rigidbody>().freezeRotation = true;
    player.AddComponent<CharacterController>();
    // Named "Camera" so that ContextMenu finds it with transform.Find on the player.
    Camera        headCamera    = Child(player.transform,"Camera",new Vector3(0.0f,0.7f,0.0f)).AddComponent<Camera>();
    Detector(player.transform,"FloorDetector",new Vector3(0.0f,-1.0f,0.0f),new Vector3(0.6f,0.2f,0.6f));
    Detector(player.transform,"ChestDetector",new Vector3(0.0f,0.3f,0.0f),new Vector3(0.8f,1.0f,0.8f));
    GameObject    phone         = Child(player.transform,"CameraPhone",new Vector3(0.0f,0.5f,0.3f));
    CameraItem    cameraItem    = phone.AddComponent<CameraItem>();
    GameObject    phoneCamera   = Child(phone.transform,"Camera",Vector3.zero);
    phoneCamera.transform.localRotation     = Quaternion.Inverse(Quaternion.Euler(90.0f,180.0f,0.0f));
    // Renders into a 256 by 256 texture with a 16-bit depth buffer instead of to the screen.
    phoneCamera.AddComponent<Camera>().targetTexture = new RenderTexture(256,256,16);
    Transform     canvas        = Child(phoneCamera.transform,"Canvas",Vector3.zero).transform;
    Child(canvas,"panelLoader",Vector3.zero);
    Text(Child(canvas,"panelPhotoMode",Vector3.zero).transform,"textmeshStatus0");
    Transform     panelMenu     = Child(canvas,"panelMenu",Vector3.zero).transform;
    Child(panelMenu,"selector",Vector3.zero);
    for(int i=0;i<6;i++)
    {
      // Six menu tiles in two columns and three rows, 0.5 apart: tile i sits at ((i%2)*0.5,
      // -(i/2)*0.5), so tile 3 is at (0.5, -0.5); the selector starts on tile 0.
      Child(panelMenu,"tile"+i,new Vector3((i%2)*0.5f,-(i/2)*0.5f,0.0f)).AddComponent<MeshRenderer>();
    }
    Text(panelMenu,"time");
    Text(panelMenu,"money");
    Child(Child(canvas,"panelPhotos",Vector3.zero).transform,"basic",Vector3.zero).AddComponent<MeshRenderer>();
    Transform     panelSpyglass = Child(canvas,"panelSpyglass",Vector3.zero).transform;
    Text(panelSpyglass,"label0");
    Text(panelSpyglass,"time");
    Text(panelSpyglass,"money");
    // AddComponent runs Awake at once on this active object, so everything built above already
    // exists then, while the context menu and footsteps set below are only in place from Start
    // onward.
    PlayerController controller = player.AddComponent<PlayerController>();
    controller.m_prefabListing.contextMenu  = menu;
    controller.m_soundListing.footstep      = new AudioClip[]{ Silence("footstep0",0.3f), Silence("footstep1",0.3f) };

    // the lair editor's camera
    GameObject    building      = new GameObject("building");
    // Inactive, so its camera and LairCamera do nothing until it is switched on.
    building.SetActive(false);
    Camera        buildingCamera = Child(building.transform,"Camera",Vector3.zero).AddComponent<Camera>();
    buildingCamera.gameObject.AddComponent<LairCamera>();

    LairManagementHack hack     = new GameObject("LairManagementHack").AddComponent<LairManagementHack>();
    hack.player                 = player;
    hack.playerCamera           = headCamera;
    hack.building               = building;
    hack.buildingCamera         = buildingCamera;
    hack.cameraItem             = cameraItem;
    hack.skyLight               = sky;

    // in the lair: traps, a photo bonus, the starvation counter and the credits
    GameObject    smasher       = new GameObject("TrapSmasher");
    // The smasher's box spans y 3.8 to 4.8, above grid cell (1, 0).
    smasher.transform.position  = new Vector3(2.0f,4.3f,0.0f);
    smasher.layer               = 11;
    Box(smasher,Vector3.zero,new Vector3(1.8f,1.0f,1.8f),false);
    smasher.AddComponent<TrapSmasher>();

    GameObject    spikes        = new GameObject("TrapSpikes");
    spikes.transform.position   = new Vector3(0.0f,0.0f,2.0f);
    // Tilted -90 about x, its local +z points up: the trigger plate spans y 0 to 0.1, and
    // blockSpikes lies wholly below the floor top, from y -1.2 to -0.2.
    spikes.transform.rotation   = Quaternion.Euler(-90.0f,0.0f,0.0f);
    spikes.layer                = 11;
    Box(spikes,new Vector3(0.0f,0.0f,0.05f),new Vector3(1.8f,1.8f,0.1f),true);
    GameObject    blockSpikes   = Child(spikes.transform,"blockSpikes",new Vector3(0.0f,0.0f,-0.7f));
    blockSpikes.layer           = 11;
    Box(blockSpikes,Vector3.zero,new Vector3(1.6f,1.6f,1.0f),false);
    blockSpikes.AddComponent<DamagerProp>();
    spikes.AddComponent<TrapSpikes>();

    // Child with a null parent makes a root object at that world position.
    Child(null,"PhotoBonus",new Vector3(2.0f,1.0f,2.0f)).AddComponent<PhotoBonus>();
    GameObject    starvation    = Child(null,"StarvationCounter",new Vector3(1.0f,2.5f,-0.9f));
    starvation.AddComponent<TextMesh>();
    starvation.AddComponent<StarvationCounter>();
    GameObject    credits       = Child(null,"Credits",new Vector3(2.0f,1.5f,3.5f));
    credits.AddComponent<MeshRenderer>();
    credits.AddComponent<CreditFadeoutDestroy>();
  }

  static GameObject Child(Transform parent,string name,Vector3 localPosition)
  {
    GameObject    child         = new GameObject(name);
    // The new object starts at the origin, so setting its local position and rotation after
    // parenting places it relative to the parent, wherever the parent is.
    child.transform.parent      = parent;
    child.transform.localPosition           = localPosition;
    child.transform.localRotation           = Quaternion.identity;
    return child;
  }

  static BoxCollider Box(GameObject target,Vector3 center,Vector3 size,bool trigger)
  {
    BoxCollider   box           = target.AddComponent<BoxCollider>();
    box.center                  = center;
    box.size                    = size;
    box.isTrigger               = trigger;
    return box;
  }

  static void Detector(Transform parent,string name,Vector3 localPosition,Vector3 size)
  {
    GameObject    detector      = Child(parent,name,localPosition);
    Box(detector,Vector3.zero,size,true);
    // The trigger box makes Unity call the detector's OnTriggerEnter and OnTriggerExit.
    detector.AddComponent<CollisionDetector>();
  }

  static TextMesh Text(Transform parent,string name)
  {
    return Child(parent,name,Vector3.zero).AddComponent<TextMesh>();
  }

  static AudioClip Silence(string name,float seconds)
  {
    // Sample count is rate times seconds, with one channel and no streaming; for example, 0.3
    // seconds gives 13230 samples.
    return AudioClip.Create(name,(int)(44100*seconds),1,44100,false);
  }
}
