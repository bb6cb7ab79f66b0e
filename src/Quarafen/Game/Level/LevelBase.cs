/*
 * Builds and runs one puzzle level in Unity: Start loads two JSON text resources, then the DrawMap
 * coroutine turns the tile grid into prefabs and static Farseer bodies and spawns the players,
 * doors, buttons and other objects listed in the second resource. Buttons are created before the
 * objects that refer to them by id, and all spawned joints hang on the first ground body built.
 * Each frame UpdateEvent feeds light centres to the darkness cover on dark levels and ends the
 * level once both doors are open. The State property sets time scale, sound, UI panels and ads,
 * while Fail, Complete, SaveMeLevel and RestartLevel move the level between states, some of them
 * after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using FarseerPhysics.Dynamics;
using Quarafen.Game.Manager;
using Quarafen.Game.Model;
using Quarafen.Game.Camera;
using Quarafen.Game.Transition;
using Quarafen.Game.Utils;

namespace Quarafen.Game.Level
{
	/// <summary>
	/// One instance is reachable through Instance; subclasses can extend AwakeEvent, StartEvent,
	/// UpdateEvent and the State property, each of which the base class calls itself.
	/// </summary>
	public class LevelBase : MonoBehaviour
	{
		public const Category OUTER_MIRROR = Category.Cat19;
		/// <summary>
		/// Collision category given to every ground and river fixture that DrawMap builds.
		/// </summary>
		public const Category PLATFORM = Category.Cat11;
		public const Category BUTTON = Category.Cat12;
		public const Category ALL = Category.All;
		/// <summary>
		/// PTM sets the cell size: 40 divided by 30 gives about 1.333 world units before the tile
		/// prefab's scale is applied, and AwakeEvent also uses it as the widest line width.
		/// </summary>
		public const int PTM = 30;
		/// <summary>
		/// Number of grid rows per ground batch: DrawMap flushes a batch after it has walked
		/// BROWSE_INDEX * col cells, e.g. 120 cells for a 30-column grid.
		/// </summary>
		public const int BROWSE_INDEX = 4;

		/// <summary>
		/// Set in Awake, so Instance returns whichever LevelBase woke last; the delayed state
		/// coroutines change state through it.
		/// </summary>
		private static LevelBase _instance;

		/// <summary>
		/// Tile grid and level settings from the first JSON resource; ground is read row-major
		/// starting from the top row, with col and row giving the grid's shape.
		/// </summary>
		public LevelData groundData;
		/// <summary>
		/// Untyped data from the second JSON resource, read through its "button" and "object"
		/// arrays.
		/// </summary>
		public JsonData objectData;
		/// <summary>
		/// Levers, pushers, light pushers and infinite mirrors created in DrawMap; findButtonById
		/// searches only this list, so a button must be added before any object that names it.
		/// </summary>
		public List<Quarafen.Game.Model.Button> buttons;
		/// <summary>
		/// Diamonds and every spawned object except text guides; UpdateEvent scans it for lit
		/// platforms and wind makers, and RestartAll removes and rebuilds the bodies and joints of
		/// each entry.
		/// </summary>
		public List<BaseObject> listOfObj;
		/// <summary>
		/// Camera size in world units at the zoom read in Awake; the zoomFactor setter divides
		/// these to get cameraWidth and cameraHeight.
		/// </summary>
		public float orgCameraHeight;
		public float orgCameraWidth;
		public float cameraHeight;
		public float cameraWidth;
		/// <summary>
		/// Size of one grid cell in world units, set in DrawMap before any cell is placed and 0
		/// until then; UpdateEvent scales the light radius from it.
		/// </summary>
		public float widthBox;
		public float heightBox;
		/// <summary>
		/// World position of the grid's lower-left corner; the grid is centred on the origin, so
		/// this is minus half the grid's width and height.
		/// </summary>
		public Vector2 bottomLeft;
		protected float _zoomFactor;
		/// <summary>
		/// Counts SAVEME states reached; Fail compares it with GameConfig.TOTAL_SAVE_ME and
		/// RestartAll sets it back to 0.
		/// </summary>
		public int saveMeCount;
		public Material lineMaterial;
		public Material ropeMaterial;
		public Player fireBoy;
		public Player waterGirl;
		public CameraController cameraGame;
		public CameraUI cameraUI;
		/// <summary>
		/// First ground body created by DrawMap, which is the bottom-most batch since the grid is
		/// scanned from the bottom; levers, pushers, infinite mirrors, platforms and sliders anchor
		/// their joints to its GameObject.
		/// </summary>
		public FSBodyComponent fsGround;
		/// <summary>
		/// Square overlay that DrawMap shows only on dark levels; UpdateEvent writes the light
		/// centres into its material.
		/// </summary>
		public GameObject coverRef;
		public WaterDoor waterDoor;
		public FireDoor fireDoor;
		/// <summary>
		/// Totals are counted from diamond cells while the grid is built; collected counts reach
		/// the UI through SetCollectedRed and SetCollectedBlue.
		/// </summary>
		public int totalRedDiamond = 0;
		public int collectedRedDiamond = 0;
		public int totalBlueDiamond = 0;
		public int collectedBlueDiamond = 0;

		public Color color1 = new Color (157.0f / 255, 0.0f / 255, 209.0f / 255);
		public Color color2 = Color.green;
		public Color color3 = Color.white;
		public Color color4 = Color.red;
		public Color color5 = new Color (31.0f / 255, 135.0f / 255, 255.0f / 255);
		public Color color6 = Color.yellow;

		/// <summary>
		/// Defaults for small screens; AwakeEvent raises them with the screen height.
		/// </summary>
		public int lineWidth = 12, ropeWidth = 12;
		protected Vector3 _midOfPlayer = new Vector3 ();
		/// <summary>
		/// Keeps the door exit sequence from running more than once per attempt; RestartAll clears
		/// it.
		/// </summary>
		private bool isFinish = false;
		private LevelState _state;

		/// <summary>
		/// Setting the zoom divides the original camera size by it, e.g. an orgCameraWidth of 40 at
		/// zoom 2 gives a cameraWidth of 20; a zoom of 0 yields infinite sizes under float
		/// division. The tk2d camera itself changes only through setZoomFactor.
		/// </summary>
		public float zoomFactor {
			get { return _zoomFactor; }
			set {
				_zoomFactor = value;
				cameraWidth = orgCameraWidth / value;
				cameraHeight = orgCameraHeight / value;
			}
		}

		/// <summary>
		/// Stores the red count and redraws it against totalRedDiamond once Start has found the UI
		/// camera; before that only the field changes.
		/// </summary>
		public void SetCollectedRed (int value)
		{
			collectedRedDiamond = value;
			if (cameraUI != null) {
				cameraUI.SetRedDiamond (value, totalRedDiamond);
			}
		}

		/// <summary>
		/// Same as SetCollectedRed, for the blue count and totalBlueDiamond.
		/// </summary>
		public void SetCollectedBlue (int value)
		{
			collectedBlueDiamond = value;
			if (cameraUI != null) {
				cameraUI.SetBlueDiamond (value, totalBlueDiamond);
			}
		}

		/// <summary>
		/// Each later check overrides the one before, so a height of 1600 passes all three and ends
		/// at 30 (rope 15), 1080 ends at 18 (rope 9), and exactly 640 keeps 12 (rope 6). The rope
		/// width is half the line width, rounded.
		/// </summary>
		public virtual void AwakeEvent ()
		{
			if (Screen.height > 640) {
				lineWidth = 18;
			}
			if (Screen.height > 1280) {
				lineWidth = 24;
			}
			if (Screen.height > 1500) {
				lineWidth = PTM;
			}
			ropeWidth = Mathf.RoundToInt (0.5f * lineWidth);
		}

		/// <summary>
		/// Start calls this after LoadData, so groundData is already filled when the ads check
		/// reads is_ads; the interstitial loaded here is the one the COMPLETE state later shows.
		/// </summary>
		public virtual void StartEvent ()
		{
			if (SoundKit.instance != null) {
				// Music plays at volume 0 rather than not at all when the music setting is off, so
				// turning it on later only needs a volume change, as the PLAY state does.
				float volume = 0;
				if (PlayerPrefsX.GetBool (GameConfig.ON_MUSIC_KEY, true)) {
					volume = 1;
				}
				SoundKit.instance.playBackgroundMusic (SoundPool.Instance.musicInGameAdventure, volume, true);
				// On dark levels the dark track is started right after the adventure track.
				if (groundData != null && groundData.is_dark) {
					SoundKit.instance.playBackgroundMusic (SoundPool.Instance.musicInGameDark, volume, true);
				}
			}
			// Load Ads
            if (groundData.is_ads)
            {
                AdsManager _adsManager = AdsManager.Instance;
                if (_adsManager != null)
                {
                    _adsManager.LoadInterstitialAd();
                }
            }
		}

		public virtual void UpdateEvent ()
		{
			// Rebuilt zeroed each frame so platforms and wind makers that switched off drop out of
			// the light; slots 0 and 1 are never filled, because the count starts at 2.
			Vector4[] centerShaderPoints = new Vector4[6];
			centerShaderPoints [0] = Vector4.zero;
			centerShaderPoints [1] = Vector4.zero;
			centerShaderPoints [2] = Vector4.zero;
			centerShaderPoints [3] = Vector4.zero;
			centerShaderPoints [4] = Vector4.zero;
			centerShaderPoints [5] = Vector4.zero;
			// The players take the first two points, packed into _Center1, so lit objects are
			// numbered from 3.
			int _countLitObjects = 2;
			if (groundData != null && fireBoy != null && waterGirl != null && groundData.is_dark) {
				// Positions are moved into the cover's own unit range: adding half the cover scale
				// and dividing by it maps a world x of -scale/2 to 0 and +scale/2 to 1. With a
				// scale of 40, a player at x = 0 gives (0 + 20) / 40 = 0.5.
				float _deviation = -coverRef.transform.localScale.x * 0.5f; 
				Material mat = coverRef.getOrAddComponent<MeshRenderer> ().material;
				if (mat != null) {
					// Every centre is zeroed before the new values are written, so no point left
					// over from an earlier frame survives.
					mat.SetVector ("_Center1", Vector4.zero);
					mat.SetVector ("_Center2", Vector4.zero);
					mat.SetVector ("_Center3", Vector4.zero);
					mat.SetVector ("_Center4", Vector4.zero);
					mat.SetVector ("_Center5", Vector4.zero);
					// Light radius of six cells in the same 0 to 1 units; with widthBox 1.333 and
					// a cover scale of 40 it is 8 / 40 = 0.2.
					float _radius = 6 * widthBox / coverRef.transform.localScale.x;
					float _scaleReducation = 1 / coverRef.transform.localScale.x;
					// _Center1 packs both players: the fire boy in xy and the water girl in zw.
					Vector4 _valueCenter = new Vector4 ((fireBoy.transform.position.x - _deviation) * _scaleReducation, (fireBoy.transform.position.y - _deviation) * _scaleReducation, (waterGirl.transform.position.x - _deviation) * _scaleReducation, (waterGirl.transform.position.y - _deviation) * _scaleReducation);
					mat.SetVector ("_Center1", _valueCenter);
					for (int i = 0; i < listOfObj.Count; i++) {
						BaseObject _object = listOfObj [i];
						// Platforms and wind makers are checked in separate ifs and each lit one
						// takes the next half-slot, so their order in listOfObj decides which
						// shader slot each gets.
						if (_object is Platform) {
							Platform _platform = (Platform)_object;
							if (_platform.isOn) {
								_countLitObjects++;
								// _countLitObjects starts at 2, so the first lit object (count 3)
								// fills slot 2 xy, the second (count 4) slot 2 zw, the third slot
								// 3 xy, and so on. Slots 2 to 5 hold eight points in all; a ninth
								// platform or wind maker lit at the same time would compute slot
								// 6, past the end of the six-element array.
								int _index = _countLitObjects / 2;
								int _modIndex = _countLitObjects % 2;
								if (_modIndex != 0) {
									centerShaderPoints [_index + 1].x = (_object.transform.position.x - _deviation) * _scaleReducation;
									centerShaderPoints [_index + 1].y = (_object.transform.position.y - _deviation) * _scaleReducation;
								} else {
									centerShaderPoints [_index].z = (_object.transform.position.x - _deviation) * _scaleReducation;
									centerShaderPoints [_index].w = (_object.transform.position.y - _deviation) * _scaleReducation;
								}
							}
						}
						if (_object is WindMaker) {
							WindMaker _windMaker = (WindMaker)_object;
							if (_windMaker.IsOn) {
								_countLitObjects++;
								int _index = _countLitObjects / 2;
								int _modIndex = _countLitObjects % 2;
								if (_modIndex != 0) {
									centerShaderPoints [_index + 1].x = (_object.transform.position.x - _deviation) * _scaleReducation;
									centerShaderPoints [_index + 1].y = (_object.transform.position.y - _deviation) * _scaleReducation;
								} else {
									centerShaderPoints [_index].z = (_object.transform.position.x - _deviation) * _scaleReducation;
									centerShaderPoints [_index].w = (_object.transform.position.y - _deviation) * _scaleReducation;
								}
							}
						}
					}
					// Only array slots 2 to 5 reach the shader, as _Center2 to _Center5.
					mat.SetVector ("_Center2", centerShaderPoints [2]);
					mat.SetVector ("_Center3", centerShaderPoints [3]);
					mat.SetVector ("_Center4", centerShaderPoints [4]);
					mat.SetVector ("_Center5", centerShaderPoints [5]);
					mat.SetFloat ("_Radius", _radius);
					// The edge of each light fades over 80 percent of the radius.
					mat.SetFloat ("_Smooth", _radius * 0.8f);
				}
			}

			// The level ends in the first frame both doors report open: the doors and players
			// finish at once, and Complete sets the COMPLETE state 2.5 seconds later. isFinish
			// keeps this from repeating on later frames while the doors stay open.
			if (fireDoor != null && waterDoor != null && fireDoor.isOpen && waterDoor.isOpen) {
				if (!isFinish) {
					fireDoor.ExitDoor ();
					waterDoor.ExitDoor ();
					if (fireBoy != null) {
						fireBoy.Finish ();
					}
					if (waterGirl != null) {
						waterGirl.Finish ();
					}
					isFinish = true;
                    Complete();
				}
			}
		}

		/// <summary>
		/// Sets the state after a delay. WaitForSeconds counts scaled time, so while Time.timeScale
		/// is 0 the wait does not advance and the state change is held back.
		/// </summary>
		IEnumerator waitTimeComplete (float time)
		{
			yield return new WaitForSeconds (time);
			Debug.Log ("Finish level!!!");
			Instance.State = LevelState.COMPLETE;
		}

		IEnumerator waitTimeSaveMe (float time)
		{
			yield return new WaitForSeconds (time);
			Debug.Log ("SaveMe level!!!");
			Instance.State = LevelState.SAVEME;
		}

		IEnumerator waitTimeFail (float time)
		{
			yield return new WaitForSeconds (time);
			Debug.Log ("Fail level!!!");
			Instance.State = LevelState.FAIL;
		}

		/// <summary>
		/// Waits 2.5 seconds so the exit plays out before the complete screen freezes time.
		/// </summary>
		public void Complete ()
		{
			StartCoroutine (waitTimeComplete (2.5f));
		}

		/// <summary>
		/// Chooses between a second chance and a plain fail 1.8 seconds later. The SAVEME state
		/// itself raises saveMeCount, so with a limit of 1 the first fail offers SAVEME and the
		/// next one, without a restart in between, goes to FAIL.
		/// </summary>
		public void Fail ()
		{
			if (saveMeCount < GameConfig.TOTAL_SAVE_ME) {
				StartCoroutine (waitTimeSaveMe (1.8f));
			} else {
				StartCoroutine (waitTimeFail (1.8f));
			}
		}

		public static LevelBase Instance {
			get {
				return _instance;
			}
		}

		/// <summary>
		/// Runs before Start, so Instance, an empty buttons list and the camera sizes are ready
		/// before DrawMap spawns anything.
		/// </summary>
		void Awake ()
		{
			_instance = this;
			if (buttons == null) {
				buttons = new List<Quarafen.Game.Model.Button> ();
			}
			buttons.Clear ();

			// Requests 60 frames per second.
			Application.targetFrameRate = 60;

			// The zoomFactor setter runs here before orgCameraWidth and orgCameraHeight are
			// computed, so the camera sizes it derives come from old values; the two assignments
			// after the block overwrite them.
			zoomFactor = tk2dCamera.Instance.ZoomFactor;
			// Expresses the screen width in native-resolution pixels: with a native height of 640
			// on a 1920 by 1080 screen, sw is about 0.593 and swidth about 1138. At 20 pixels per
			// metre and zoom 1 that gives a camera of 32 by about 56.9 world units.
			float sw = tk2dCamera.Instance.nativeResolutionHeight * 1.0f / Screen.height;
			float swidth = Screen.width * sw;
			{
				orgCameraHeight = tk2dCamera.Instance.nativeResolutionHeight / (tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter * zoomFactor);
				orgCameraWidth = swidth / (tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter * zoomFactor);
			}
			cameraHeight = orgCameraHeight;
			cameraWidth = orgCameraWidth;

			AwakeEvent ();
		}

		/// <summary>
		/// Unlike the zoomFactor property, this also pushes the zoom to the tk2d camera, so camera
		/// sizes and the rendered view change together.
		/// </summary>
		public void setZoomFactor (float value)
		{
			zoomFactor = value;
			tk2dCamera.Instance.ZoomFactor = value;
		}

		void LogInfoCamera ()
		{
			tk2dCamera tk2dCam = tk2dCamera.Instance; 
		}

		/// <summary>
		/// Reads "Text/{id}" into LevelData and "Text/{id}data" into raw JSON, e.g. id "5" reads
		/// Text/5 and Text/5data. When a resource is absent, Resources.Load gives null and reading
		/// its text throws before either field is set.
		/// </summary>
		public void LoadData (string id)
		{
			TextAsset input = (TextAsset)Resources.Load ("Text/" + id, typeof(TextAsset)); 
			string text = input.text;
			groundData = JsonMapper.ToObject<LevelData> (text); 
			// The level id is stored on the data by hand; it is overwritten whatever the JSON
			// held.
			groundData.id = id;


			input = (TextAsset)Resources.Load (string.Format ("Text/{0}data", id), typeof(TextAsset)); 
			text = input.text;
			objectData = JsonMapper.ToObject (text);
		}		

		/// <summary>
		/// Builds the level over several frames. Start launches it, it runs up to its first yield
		/// before Start goes on, and the rest finishes in later frames after State has already been
		/// set. Ground batches are built before any object, because joints need fsGround, and
		/// buttons are built before the objects that look them up by id.
		/// </summary>
		IEnumerator DrawMap ()
		{

			// The cover is hidden on lit levels and enabled only for dark ones.
			coverRef.SetActive (false);
			if (groundData.is_dark) {
				coverRef.SetActive (true);
				// Uses the larger camera side so the square cover spans the whole view at the zoom
				// read in Awake; it is drawn in the UI sorting layer at order -1.
				float scale = Mathf.Max (orgCameraWidth, orgCameraHeight);
				coverRef.transform.localScale = new Vector3 (scale, scale, 1);
				Renderer r = coverRef.GetComponent<Renderer> ();
				if (r != null) {
					r.sortingOrder = -1;
					r.sortingLayerName = "UI";
				}
			}

			GameObject prefab1 = Resources.Load<GameObject> ("Prefab/Square_(1)");
			GameObject prefab2 = Resources.Load<GameObject> ("Prefab/Square_(-1)");
			GameObject prefab3 = Resources.Load<GameObject> ("Prefab/Square_(-2)");
			GameObject prefab4 = Resources.Load<GameObject> ("Prefab/Square_(-3)");
			GameObject prefab5 = Resources.Load<GameObject> ("Prefab/Square_(-4)");

			GameObject prefabFireRiver61 = Resources.Load<GameObject> ("Prefab/FireRiver01");
			GameObject prefabFireRiver6 = Resources.Load<GameObject> ("Prefab/FireRiver02");
			GameObject prefabFireRiver62 = Resources.Load<GameObject> ("Prefab/FireRiver03");

			GameObject prefabWaterRiver51 = Resources.Load<GameObject> ("Prefab/WaterRiver01");
			GameObject prefabWaterRiver5 = Resources.Load<GameObject> ("Prefab/WaterRiver02");
			GameObject prefabWaterRiver52 = Resources.Load<GameObject> ("Prefab/WaterRiver03");

			GameObject prefabBlackRiver71 = Resources.Load<GameObject> ("Prefab/BlackRiver01");
			GameObject prefabBlackRiver7 = Resources.Load<GameObject> ("Prefab/BlackRiver02");
			GameObject prefabBlackRiver72 = Resources.Load<GameObject> ("Prefab/BlackRiver03");

			GameObject prefabFireBoy = Resources.Load<GameObject> ("Prefab/FireBoyNew");
			GameObject prefabWaterGirl = Resources.Load<GameObject> ("Prefab/WaterGirlNew");
			GameObject prefabFireDoor = Resources.Load<GameObject> ("Prefab/FireDoor");
			GameObject prefabWaterDoor = Resources.Load<GameObject> ("Prefab/WaterDoor");

			GameObject prefabLever01 = Resources.Load<GameObject> ("Prefab/Lever_01");
			GameObject prefabLever02 = Resources.Load<GameObject> ("Prefab/Lever_02");
			GameObject prefabLever03 = Resources.Load<GameObject> ("Prefab/Lever_03");
			GameObject prefabLever04 = Resources.Load<GameObject> ("Prefab/Lever_04");
			GameObject prefabLever05 = Resources.Load<GameObject> ("Prefab/Lever_05");
			GameObject prefabLever06 = Resources.Load<GameObject> ("Prefab/Lever_06");

			GameObject prefabPusher01 = Resources.Load<GameObject> ("Prefab/Pusher_01");
			GameObject prefabPusher02 = Resources.Load<GameObject> ("Prefab/Pusher_02");
			GameObject prefabPusher03 = Resources.Load<GameObject> ("Prefab/Pusher_03");
			GameObject prefabPusher04 = Resources.Load<GameObject> ("Prefab/Pusher_04");
			GameObject prefabPusher05 = Resources.Load<GameObject> ("Prefab/Pusher_05");
			GameObject prefabPusher06 = Resources.Load<GameObject> ("Prefab/Pusher_06");

			GameObject prefabLightPusher01 = Resources.Load<GameObject> ("Prefab/LightPusher_01");
			GameObject prefabLightPusher02 = Resources.Load<GameObject> ("Prefab/LightPusher_02");
			GameObject prefabLightPusher03 = Resources.Load<GameObject> ("Prefab/LightPusher_03");
			GameObject prefabLightPusher04 = Resources.Load<GameObject> ("Prefab/LightPusher_04");
			GameObject prefabLightPusher05 = Resources.Load<GameObject> ("Prefab/LightPusher_05");
			GameObject prefabLightPusher06 = Resources.Load<GameObject> ("Prefab/LightPusher_06");

			GameObject prefabMirInf01 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_01");
			GameObject prefabMirInf02 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_02");
			GameObject prefabMirInf03 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_03");
			GameObject prefabMirInf04 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_04");
			GameObject prefabMirInf05 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_05");
			GameObject prefabMirInf06 = Resources.Load<GameObject> ("Prefab/MirrorInfinite_06");

			GameObject prefabMirRot01 = Resources.Load<GameObject> ("Prefab/RotMirror_01");
			GameObject prefabMirRot02 = Resources.Load<GameObject> ("Prefab/RotMirror_02");
			GameObject prefabMirRot03 = Resources.Load<GameObject> ("Prefab/RotMirror_03");
			GameObject prefabMirRot04 = Resources.Load<GameObject> ("Prefab/RotMirror_04");
			GameObject prefabMirRot05 = Resources.Load<GameObject> ("Prefab/RotMirror_05");
			GameObject prefabMirRot06 = Resources.Load<GameObject> ("Prefab/RotMirror_06");

			GameObject prefabMirSlider01 = Resources.Load<GameObject> ("Prefab/Slider_01");
			GameObject prefabMirSlider02 = Resources.Load<GameObject> ("Prefab/Slider_02");
			GameObject prefabMirSlider03 = Resources.Load<GameObject> ("Prefab/Slider_03");
			GameObject prefabMirSlider04 = Resources.Load<GameObject> ("Prefab/Slider_04");
			GameObject prefabMirSlider05 = Resources.Load<GameObject> ("Prefab/Slider_05");
			GameObject prefabMirSlider06 = Resources.Load<GameObject> ("Prefab/Slider_06");

			GameObject prefabBeamer01 = Resources.Load<GameObject> ("Prefab/LightBeamer_01");
			GameObject prefabBeamer02 = Resources.Load<GameObject> ("Prefab/LightBeamer_02");
			GameObject prefabBeamer03 = Resources.Load<GameObject> ("Prefab/LightBeamer_03");
			GameObject prefabBeamer04 = Resources.Load<GameObject> ("Prefab/LightBeamer_04");
			GameObject prefabBeamer05 = Resources.Load<GameObject> ("Prefab/LightBeamer_05");
			GameObject prefabBeamer06 = Resources.Load<GameObject> ("Prefab/LightBeamer_06");

			GameObject prefabPlatform01 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_01");
			GameObject prefabPlatform02 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_02");
			GameObject prefabPlatform03 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_03");
			GameObject prefabPlatform04 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_04");
			GameObject prefabPlatform05 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_05");
			GameObject prefabPlatform06 = Resources.Load<GameObject> ("Prefab/UpDownPlatform_06");

			GameObject prefabMovingMirror = Resources.Load<GameObject> ("Prefab/MovingMirror");

			GameObject prefabMovingBox = Resources.Load<GameObject> ("Prefab/MovingBox2");
			GameObject prefabMovingBox2 = Resources.Load<GameObject> ("Prefab/MovingBox3");


			GameObject prefabWindMaker01 = Resources.Load<GameObject> ("Prefab/WindMaker_01");
			GameObject prefabWindMaker05 = Resources.Load<GameObject> ("Prefab/WindMaker_05");

			GameObject prefabRoman = Resources.Load<GameObject> ("Prefab/Roman");
			GameObject prefabBall = Resources.Load<GameObject> ("Prefab/Ball");
			GameObject prefabHangingPlatform = Resources.Load<GameObject> ("Prefab/HangingPlatform");

			GameObject prefabBlueDiamond = Resources.Load<GameObject> ("Prefab/BlueDiamond");
			GameObject prefabRedDiamond = Resources.Load<GameObject> ("Prefab/RedDiamond");

			GameObject prefabTextGuide = Resources.Load<GameObject> ("Prefab/TextGuide");
			GameObject prefabPulley = Resources.Load<GameObject> ("Prefab/Pulley");


			// Cell size in world units: 40 / 30 = 1.333 times the tile prefab's scale. With scale
			// 1 and 30 columns the grid is 40 units wide and bottomLeft.x is -20.
			float sizeBoxX = 40.0f / PTM;
			float sizeBoxY = 40.0f / PTM;
			float width = sizeBoxX * prefab1.gameObject.transform.localScale.x * groundData.col;
			float height = sizeBoxY * prefab1.gameObject.transform.localScale.y * groundData.row;
			bottomLeft = new Vector2 (-width / 2.0f, -height / 2.0f);
			Debug.Log ("bottomLeft: " + bottomLeft.ToString ("F4"));
			widthBox = sizeBoxX * prefab1.gameObject.transform.localScale.x;
			heightBox = sizeBoxY * prefab1.gameObject.transform.localScale.y;
			Debug.Log ("widthBox: " + widthBox.ToString ("F4"));
			Debug.Log ("heightBox: " + heightBox.ToString ("F4"));

			// Clipper merges cell polygons into larger outlines. Points are in grid units, with X
			// as column and Y as row counting down from the top row, and each batch is intersected
			// with the full-grid rectangle in even-odd fill before being turned into bodies.
			List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>> ();
			ClipperLib.Clipper c = new ClipperLib.Clipper ();
			c.ReverseSolution = true;
			List<List<ClipperLib.IntPoint>> clip = new List<List<ClipperLib.IntPoint>> (1);
			// The clip rectangle spans the whole grid, from (0, 0) to (col, row) in grid units.
			clip.Add (new List<ClipperLib.IntPoint> (4) {
				new ClipperLib.IntPoint (0, 0),
				new ClipperLib.IntPoint (groundData.col, 0),
				new ClipperLib.IntPoint (groundData.col, groundData.row),
				new ClipperLib.IntPoint (0, groundData.row)
			});

			List<ClipperLib.IntPoint> clipRiver = new List<ClipperLib.IntPoint> ();

			List<List<ClipperLib.IntPoint>> subjPlatform = new List<List<ClipperLib.IntPoint>> ();
			List<List<ClipperLib.IntPoint>> subjRiver = new List<List<ClipperLib.IntPoint>> ();

			// browseIndex counts cells walked since the last ground flush, countRiver counts river
			// cells of the run being gathered; countBodyGround is not read below.
			int browseIndex = 0;
			int countRiver = 0;
			int countBodyGround = 0;

			// Declared outside the loop, so newSquare keeps the most recent tile; a blank or
			// diamond cell just re-parents that same tile again.
			GameObject newSquare = null;
			GameObject newSquareObj = null;
			// Walks the grid backwards, from the bottom-right cell to the top-left one, right to
			// left within each row. River runs are therefore met from their right end, and the
			// top-left cell is always last.
			for (int i = groundData.ground.Length - 1; i >= 0; i--) {
				browseIndex++;

				// With 30 columns, index 65 is row 2, column 5. Its centre x is bottomLeft.x + 5.5
				// cells, and with 20 rows its centre y is bottomLeft.y + (20 - 1 - 2 + 0.5) = 17.5
				// cells, because row 0 is the top.
				int rowIndex = i / groundData.col;
				int colIndex = i % groundData.col;
				float x = bottomLeft.x + (colIndex + 0.5f) * widthBox;
				float y = bottomLeft.y + (groundData.row - 1 - rowIndex + 0.5f) * heightBox;
				int value = groundData.ground [i];
				List<ClipperLib.IntPoint> addedItemRiver = null;
				// Solid tiles use 1 and -1 to -4, fire, water and black river pieces use 6, 5 and
				// 7 with a 1 or 2 appended for the two end caps, and 66 and 77 place blue and red
				// diamonds. Any other value places nothing.
				switch (value) {
				case 0:
					break;
				case 1:
					newSquare = Instantiate (prefab1, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case -1:
					newSquare = Instantiate (prefab2, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case -2:
					newSquare = Instantiate (prefab3, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case -3:
					newSquare = Instantiate (prefab4, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case -4:
					newSquare = Instantiate (prefab5, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 61:
					newSquare = Instantiate (prefabFireRiver61, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 6:
					newSquare = Instantiate (prefabFireRiver6, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 62:
					newSquare = Instantiate (prefabFireRiver62, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 51:
					newSquare = Instantiate (prefabWaterRiver51, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 5:
					newSquare = Instantiate (prefabWaterRiver5, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 52:
					newSquare = Instantiate (prefabWaterRiver52, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 71:
					newSquare = Instantiate (prefabBlackRiver71, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 7:
					newSquare = Instantiate (prefabBlackRiver7, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 72:
					newSquare = Instantiate (prefabBlackRiver72, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					break;
				case 66:
					newSquareObj = Instantiate (prefabBlueDiamond, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					totalBlueDiamond++;
					break;
				case 77:
					newSquareObj = Instantiate (prefabRedDiamond, new Vector3 (x, y, 0.0f), Quaternion.identity) as GameObject;
					totalRedDiamond++;
					break;
				}

				// Diamonds join listOfObj so RestartAll restores them; their totals were raised in
				// the switch above.
				if (value == 66 || value == 77) {
					BaseObject _baseObj = newSquareObj.GetComponent<BaseObject> ();
					if (_baseObj != null) {
						listOfObj.Add (_baseObj);
					}
				}

				// A left end cap closes a river run. Since the row is scanned right to left,
				// subjRiver already holds the right cap and middle cells of this run, and adding
				// this cell completes it; countRiver holds how many cells came before.
				if (value == 71 || value == 61 || value == 51) {
					addedItemRiver = new List<ClipperLib.IntPoint> (3) {
						new ClipperLib.IntPoint (colIndex, rowIndex),
						new ClipperLib.IntPoint (colIndex + 1, rowIndex),
						new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1)
					};
					if (addedItemRiver != null) {
						subjRiver.Add (addedItemRiver);
					}

					// Run to devide ground
					solution.Clear ();
					c.Clear ();
					c.AddPaths (subjRiver, ClipperLib.PolyType.ptSubject, true);
					c.AddPaths (clip, ClipperLib.PolyType.ptClip, true);
					c.Execute (ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftEvenOdd, ClipperLib.PolyFillType.pftEvenOdd); 

					// First body: a sensor over the upper half of the run, which the river
					// component on this GameObject uses for contact.
					FarseerPhysics.Dynamics.Body bdRiver = new FarseerPhysics.Dynamics.Body (FSWorldComponent.PhysicsWorld);
					GameObject goRiver = new GameObject ("FSBody River");
					FSBodyComponent fsRiverBody = goRiver.AddComponent<FSBodyComponent> ();
					fsRiverBody.SetBody (bdRiver);
					bdRiver.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
					bdRiver.Position = new Microsoft.Xna.Framework.FVector2 (0, 0);

					FarseerPhysics.Common.Vertices vs = new FarseerPhysics.Common.Vertices ();
					for (int j = 0; j < solution.Count; j++) {
						vs.Clear ();
						List<ClipperLib.IntPoint> shapeItem = solution [j];
						for (int k = 0; k < shapeItem.Count; k++) {
							ClipperLib.IntPoint point = shapeItem [k];
							float tempX = bottomLeft.x + point.X * widthBox;
							float tempY = 0.0f;
							// Points on the cell's bottom edge are raised half a cell, so the
							// sensor spans from the cell top down to its midline. With 20 rows and
							// rowIndex 10, the top edge sits at 10 cells above bottomLeft.y and
							// the bottom edge at 9.5.
							if (point.Y == rowIndex + 1) {
								tempY = bottomLeft.y + (groundData.row - point.Y + 0.5f) * heightBox;
							} else {
								tempY = bottomLeft.y + (groundData.row - point.Y) * heightBox;
							}
							vs.Add (new Microsoft.Xna.Framework.FVector2 (tempX, tempY));						
						}

						// Bayazit decomposition splits each outline into convex pieces, since
						// Farseer polygon shapes must be convex.
						List<FarseerPhysics.Common.Vertices> convexShapeVs = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition (vs);
						for (int t = 0; t < convexShapeVs.Count; t++) {
							FarseerPhysics.Dynamics.Fixture f = bdRiver.CreateFixture (new FarseerPhysics.Collision.Shapes.PolygonShape (convexShapeVs [t], 1.0f));
							f.Restitution = 0.0f; //Bouncing Amount
							f.Friction = 0.2f;
							// A sensor reports contact but does not block; the solid lower half is
							// the separate static body built below.
							f.IsSensor = true;
							f.CollisionCategories = PLATFORM;
							f.CollidesWith = Category.Cat1 | // Mouse
							Category.Cat2 | // PushBox
							Category.Cat3 |
							Category.Cat4 |
							Category.Cat5 | // Mirror
							Category.Cat6 | // Light
							Category.Cat7 |
							Category.Cat8 |
							Category.Cat9 |
							Category.Cat10 |
							Category.Cat11 | // Platform
							Category.Cat13 | // Door
							Category.Cat14 |
							Category.Cat15 | // Fire backgournd
							Category.Cat16 | // Fire ball
							Category.Cat17 | // Water background
							Category.Cat18 | // Water ball
							Category.Cat19 | // Ligth outer-mirror
							Category.Cat20 | // MouseSmoke
							Category.Cat21 | // Smoke
							Category.Cat22 | // Fog
							Category.Cat23 | // FallBox
							Category.Cat24 |
							Category.Cat25 | // Ball
							Category.Cat26 |
							Category.Cat27 |
							Category.Cat28 |
							Category.Cat29 |
							Category.Cat30 |
							Category.Cat31;
						}
					}

					// The component records the run's cells in grid units. Caps at column 6 and 3
					// with middles at 5 and 4 are met as 6, 5, 4, 3, so countRiver is 3 here and
					// the right column is 3 + 3 = 6.
					switch (value) {
					case 71:
						BlackRiver blackRiverGo = goRiver.getOrAddComponent<BlackRiver> ();
						blackRiverGo.leftColIndex = colIndex;
						blackRiverGo.leftRowIndex = rowIndex;
						blackRiverGo.rightColIndex = colIndex + countRiver;
						blackRiverGo.rightRowIndex = rowIndex;

						break;
					case 61:
						FireRiver fireRiverGo = goRiver.getOrAddComponent<FireRiver> ();
						fireRiverGo.leftColIndex = colIndex;
						fireRiverGo.leftRowIndex = rowIndex;
						fireRiverGo.rightColIndex = colIndex + countRiver;
						fireRiverGo.rightRowIndex = rowIndex;
						break;
					case 51:
						WaterRiver waterRiverGo = goRiver.getOrAddComponent<WaterRiver> ();
						waterRiverGo.leftColIndex = colIndex;
						waterRiverGo.leftRowIndex = rowIndex;
						waterRiverGo.rightColIndex = colIndex + countRiver;
						waterRiverGo.rightRowIndex = rowIndex;
						break;
					}

					// countRiver now counts every cell of the run, so the rectangle below runs
					// from the left cap's left edge to the right cap's right edge, e.g. columns 3
					// to 7 for the run above.
					countRiver++;
					clipRiver.Clear ();
					clipRiver.Add (new ClipperLib.IntPoint (colIndex, rowIndex));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + countRiver, rowIndex));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + countRiver, rowIndex + 1));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex, rowIndex + 1));


					// BodyRiver
					FarseerPhysics.Dynamics.Body bdStaticRiver = new FarseerPhysics.Dynamics.Body (FSWorldComponent.PhysicsWorld);
					GameObject goStaticRiver = new GameObject ("FSBody Static River");
					FSBodyComponent fsStatiRiverBody = goStaticRiver.AddComponent<FSBodyComponent> ();
					fsStatiRiverBody.SetBody (bdStaticRiver);
					bdStaticRiver.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
					bdStaticRiver.Position = new Microsoft.Xna.Framework.FVector2 (0, 0);
					FarseerPhysics.Common.Vertices vsStatic = new FarseerPhysics.Common.Vertices ();
					for (int j = 0; j < clipRiver.Count; j++) {						
						ClipperLib.IntPoint point = clipRiver [j];
						float tempX = bottomLeft.x + point.X * widthBox;
						float tempY = 0.0f;
						// Points on the cell's top edge are lowered half a cell, so this solid
						// body fills the lower half of the run, just under the sensor.
						if (point.Y == rowIndex) {
							tempY = bottomLeft.y + (groundData.row - point.Y - 0.5f) * heightBox;
						} else {
							tempY = bottomLeft.y + (groundData.row - point.Y) * heightBox;
						}
						vsStatic.Add (new Microsoft.Xna.Framework.FVector2 (tempX, tempY));						
					}
					List<FarseerPhysics.Common.Vertices> convexStaticShapeVs = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition (vsStatic);
					for (int t = 0; t < convexStaticShapeVs.Count; t++) {
						FarseerPhysics.Dynamics.Fixture f = bdStaticRiver.CreateFixture (new FarseerPhysics.Collision.Shapes.PolygonShape (convexStaticShapeVs [t], 1.0f));
						f.Restitution = 0.0f; //Bouncing Amount
						f.Friction = 0.2f;
						f.CollisionCategories = PLATFORM;
						f.CollidesWith = Category.Cat1 | // Mouse
						Category.Cat2 | // PushBox
						Category.Cat3 |
						Category.Cat4 |
						Category.Cat5 | // Mirror
						Category.Cat6 | // Light
						Category.Cat7 |
						Category.Cat8 |
						Category.Cat9 |
						Category.Cat10 |
						Category.Cat11 | // Platform
						Category.Cat13 | // Door
						Category.Cat14 |
						Category.Cat15 | // Fire backgournd
						Category.Cat16 | // Fire ball
						Category.Cat17 | // Water background
						Category.Cat18 | // Water ball
						Category.Cat19 | // Ligth outer-mirror
						Category.Cat20 | // MouseSmoke
						Category.Cat21 | // Smoke
						Category.Cat22 | // Fog
						Category.Cat23 | // FallBox
						Category.Cat24 |
						Category.Cat25 | // Ball
						Category.Cat26 |
						Category.Cat27 |
						Category.Cat28 |
						Category.Cat29 |
						Category.Cat30 |
						Category.Cat31;
					}

					// Solid triangle filling the lower-left half of the left cap cell at full cell
					// height: top-left, bottom-right, bottom-left corners.
					clipRiver.Clear ();
					clipRiver.Add (new ClipperLib.IntPoint (colIndex, rowIndex));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex, rowIndex + 1));
	

					// BodyRiver
					vsStatic = new FarseerPhysics.Common.Vertices ();
					for (int j = 0; j < clipRiver.Count; j++) {						
						ClipperLib.IntPoint point = clipRiver [j];
						float tempX = bottomLeft.x + point.X * widthBox;
						float tempY = bottomLeft.y + (groundData.row - point.Y) * heightBox;						
						vsStatic.Add (new Microsoft.Xna.Framework.FVector2 (tempX, tempY));						
					}
					convexStaticShapeVs = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition (vsStatic);
					for (int t = 0; t < convexStaticShapeVs.Count; t++) {
						FarseerPhysics.Dynamics.Fixture f = bdStaticRiver.CreateFixture (new FarseerPhysics.Collision.Shapes.PolygonShape (convexStaticShapeVs [t], 1.0f));
						f.Restitution = 0.0f; //Bouncing Amount
						f.Friction = 0.2f;
						f.CollisionCategories = PLATFORM;
						f.CollidesWith = Category.Cat1 | // Mouse
						Category.Cat2 | // PushBox
						Category.Cat3 |
						Category.Cat4 |
						Category.Cat5 | // Mirror
						Category.Cat6 | // Light
						Category.Cat7 |
						Category.Cat8 |
						Category.Cat9 |
						Category.Cat10 |
						Category.Cat11 | // Platform
						Category.Cat13 | // Door
						Category.Cat14 |
						Category.Cat15 | // Fire backgournd
						Category.Cat16 | // Fire ball
						Category.Cat17 | // Water background
						Category.Cat18 | // Water ball
						Category.Cat19 | // Ligth outer-mirror
						Category.Cat20 | // MouseSmoke
						Category.Cat21 | // Smoke
						Category.Cat22 | // Fog
						Category.Cat23 | // FallBox
						Category.Cat24 |
						Category.Cat25 | // Ball
						Category.Cat26 |
						Category.Cat27 |
						Category.Cat28 |
						Category.Cat29 |
						Category.Cat30 |
						Category.Cat31;
					}

					// Matching triangle filling the lower-right half of the right cap cell, whose
					// right edge is at column colIndex + countRiver.
					clipRiver.Clear ();
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + countRiver, rowIndex));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + countRiver, rowIndex + 1));
					clipRiver.Add (new ClipperLib.IntPoint (colIndex + countRiver - 1, rowIndex + 1));

					// BodyRiver
					vsStatic = new FarseerPhysics.Common.Vertices ();
					for (int j = 0; j < clipRiver.Count; j++) {						
						ClipperLib.IntPoint point = clipRiver [j];
						float tempX = bottomLeft.x + point.X * widthBox;
						float tempY = bottomLeft.y + (groundData.row - point.Y) * heightBox;						
						vsStatic.Add (new Microsoft.Xna.Framework.FVector2 (tempX, tempY));						
					}
					convexStaticShapeVs = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition (vsStatic);
					for (int t = 0; t < convexStaticShapeVs.Count; t++) {
						FarseerPhysics.Dynamics.Fixture f = bdStaticRiver.CreateFixture (new FarseerPhysics.Collision.Shapes.PolygonShape (convexStaticShapeVs [t], 1.0f));
						f.Restitution = 0.0f; //Bouncing Amount
						f.Friction = 0.2f;
						f.CollisionCategories = PLATFORM;
						f.CollidesWith = Category.Cat1 | // Mouse
						Category.Cat2 | // PushBox
						Category.Cat3 |
						Category.Cat4 |
						Category.Cat5 | // Mirror
						Category.Cat6 | // Light
						Category.Cat7 |
						Category.Cat8 |
						Category.Cat9 |
						Category.Cat10 |
						Category.Cat11 | // Platform
						Category.Cat13 | // Door
						Category.Cat14 |
						Category.Cat15 | // Fire backgournd
						Category.Cat16 | // Fire ball
						Category.Cat17 | // Water background
						Category.Cat18 | // Water ball
						Category.Cat19 | // Ligth outer-mirror
						Category.Cat20 | // MouseSmoke
						Category.Cat21 | // Smoke
						Category.Cat22 | // Fog
						Category.Cat23 | // FallBox
						Category.Cat24 |
						Category.Cat25 | // Ball
						Category.Cat26 |
						Category.Cat27 |
						Category.Cat28 |
						Category.Cat29 |
						Category.Cat30 |
						Category.Cat31;
					}


					// Clears the run so the next river on this or another row starts empty. A run
					// without a left cap would leave its cells here to be merged into the next run
					// met.
					countRiver = 0;
					subjRiver.Clear ();
				}

				// Middle river cells add a full square to the run.
				if (value == 7 || value == 6 || value == 5) {
					countRiver++;

					addedItemRiver = new List<ClipperLib.IntPoint> (4) {
						new ClipperLib.IntPoint (colIndex, rowIndex),
						new ClipperLib.IntPoint (colIndex + 1, rowIndex),
						new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1),
						new ClipperLib.IntPoint (colIndex, rowIndex + 1)
					};
					if (addedItemRiver != null) {
						subjRiver.Add (addedItemRiver);
					}
				}
				// Right end caps add the upper-left triangle of their cell and open the run, since
				// the scan meets them first.
				if (value == 72 || value == 62 || value == 52) {
					countRiver++;

					addedItemRiver = new List<ClipperLib.IntPoint> (3) {
						new ClipperLib.IntPoint (colIndex, rowIndex),
						new ClipperLib.IntPoint (colIndex + 1, rowIndex),
						new ClipperLib.IntPoint (colIndex, rowIndex + 1)
					};
					if (addedItemRiver != null) {
						subjRiver.Add (addedItemRiver);
					}
				}

				// Tiles become children of the level object.
				if (newSquare != null) {
					newSquare.transform.parent = this.transform;
				}
				// Only codes 1 and -1 to -4 form the ground outline. River cells get their own
				// bodies above, and diamonds get no ground at all. The top-left cell, scanned last,
				// always comes in, so that the last batch is built whatever that cell holds.
				if ((value <= 1 && value != 0) || (rowIndex == 0 && colIndex == 0)) {
					List<ClipperLib.IntPoint> addedItem = null;
					// Grid Y grows downward, so rowIndex is a cell's top edge. Code 1 is the full
					// square, -1 the lower-left half, -2 the lower-right half, -3 the upper-right
					// half and -4 the upper-left half, cut on a diagonal.
					switch (value) {
					case 1:
						addedItem = new List<ClipperLib.IntPoint> (4) {
							new ClipperLib.IntPoint (colIndex, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1),
							new ClipperLib.IntPoint (colIndex, rowIndex + 1)
						};
						break;
					case -1:
						addedItem = new List<ClipperLib.IntPoint> (3) {
							new ClipperLib.IntPoint (colIndex, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1),
							new ClipperLib.IntPoint (colIndex, rowIndex + 1)
						};
						break;
					case -2:
						addedItem = new List<ClipperLib.IntPoint> (3) {
							new ClipperLib.IntPoint (colIndex + 1, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1),
							new ClipperLib.IntPoint (colIndex, rowIndex + 1)
						};
						break;
					case -3:
						addedItem = new List<ClipperLib.IntPoint> (3) {
							new ClipperLib.IntPoint (colIndex, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex + 1)
						};
						break;
					case -4:
						addedItem = new List<ClipperLib.IntPoint> (3) {
							new ClipperLib.IntPoint (colIndex, rowIndex),
							new ClipperLib.IntPoint (colIndex + 1, rowIndex),
							new ClipperLib.IntPoint (colIndex, rowIndex + 1)
						};
						break;
					}
					if (addedItem != null) {
						subjPlatform.Add (addedItem);
					}
	
					// The flush fires when the cell that brings browseIndex to exactly
					// BROWSE_INDEX * col is itself a ground cell, or at the top-left cell. If that
					// count is reached on a non-ground cell, browseIndex runs past it and the
					// gathered cells wait for the top-left flush.
					if (browseIndex == BROWSE_INDEX * groundData.col || (rowIndex == 0 && colIndex == 0)) {
						// Run to devide ground
						solution.Clear ();
						c.Clear ();
						c.AddPaths (subjPlatform, ClipperLib.PolyType.ptSubject, true);
						c.AddPaths (clip, ClipperLib.PolyType.ptClip, true);
						c.Execute (ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftEvenOdd, ClipperLib.PolyFillType.pftEvenOdd); 

						// Yielding here and after each batch spreads body creation over frames.
						yield return null;

						FarseerPhysics.Dynamics.Body grBody = new FarseerPhysics.Dynamics.Body (FSWorldComponent.PhysicsWorld);
						GameObject goGround = new GameObject ("FSBody Ground");
						FSBodyComponent fsGroundBody = goGround.AddComponent<FSBodyComponent> ();
						fsGroundBody.SetBody (grBody);
						// Only the first batch, the bottom rows, becomes fsGround; later batches
						// are separate static bodies.
						if (fsGround == null) {
							fsGround = fsGroundBody;
						}
						grBody.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
						grBody.Position = new Microsoft.Xna.Framework.FVector2 (0, 0);

						FarseerPhysics.Common.Vertices vs = new FarseerPhysics.Common.Vertices ();
						for (int j = 0; j < solution.Count; j++) {
							vs.Clear ();
							List<ClipperLib.IntPoint> shapeItem = solution [j];
							for (int k = 0; k < shapeItem.Count; k++) {
								ClipperLib.IntPoint point = shapeItem [k];
								float tempX = bottomLeft.x + point.X * widthBox;
								// Converts grid units to world units, flipping Y: with 20 rows,
								// grid Y 0 lands 20 cells above bottomLeft.y and grid Y 20 lands
								// on it.
								float tempY = bottomLeft.y + (groundData.row - point.Y) * heightBox;
								vs.Add (new Microsoft.Xna.Framework.FVector2 (tempX, tempY));						
							}

							List<FarseerPhysics.Common.Vertices> convexShapeVs = null;
							// Level numbers 2 and 16 (currentLevelId + 1) use the CDT decomposer;
							// every other level uses Bayazit.
							if(Quarafen.Game.Manager.GameConfig.currentLevelId+1 == 2 || Quarafen.Game.Manager.GameConfig.currentLevelId+1 == 16){
								convexShapeVs = FarseerPhysics.Common.Decomposition.CDTDecomposer.ConvexPartition (vs);
							}else{
								convexShapeVs = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition (vs);
							}
							for (int t = 0; t < convexShapeVs.Count; t++) {
								FarseerPhysics.Dynamics.Fixture f = grBody.CreateFixture (new FarseerPhysics.Collision.Shapes.PolygonShape (convexShapeVs [t], 1.0f));
								f.Restitution = 0.0f; //Bouncing Amount
								f.Friction = 0.2f;
								f.CollisionCategories = PLATFORM;
								f.CollidesWith = Category.Cat1 | // Mouse
								Category.Cat2 | // PushBox
								Category.Cat3 |
								Category.Cat4 |
								Category.Cat5 | // Mirror
								Category.Cat6 | // Light
								Category.Cat7 |
								Category.Cat8 |
								Category.Cat9 |
								Category.Cat10 |
								Category.Cat11 | // Platform
								Category.Cat13 | // Door
								Category.Cat14 |
								Category.Cat15 | // Fire backgournd
								Category.Cat16 | // Fire ball
								Category.Cat17 | // Water background
								Category.Cat18 | // Water ball
								Category.Cat19 | // Ligth outer-mirror
								Category.Cat20 | // MouseSmoke
								Category.Cat21 | // Smoke
								Category.Cat22 | // Fog
								Category.Cat23 | // FallBox
								Category.Cat24 |
								Category.Cat25 | // Ball
								Category.Cat26 |
								Category.Cat27 |
								Category.Cat28 |
								Category.Cat29 |
								Category.Cat30 |
								Category.Cat31;
							}
						}
						// Starts counting toward the next batch from the following cell.
						browseIndex = 0;
						subjPlatform.Clear ();
						yield return null;
					}
				}
			}	
			yield return null;	
			// Fire Boy

			GameObject fireBoyRef = Instantiate (prefabFireBoy, new Vector3 (bottomLeft.x + (groundData.fire_position [1] + 0.5f) * widthBox, bottomLeft.y + (groundData.row - 1 - groundData.fire_position [0] + 0.5f) * heightBox, 0.0f), Quaternion.identity) as GameObject;
			fireBoy = fireBoyRef.GetComponent<Player> ();
			fireBoy.isFireBoy = true;
			fireBoy.setControl (true);

			GameObject waterGirlRef = Instantiate (prefabWaterGirl, new Vector3 (bottomLeft.x + (groundData.water_position [1] + 0.5f) * widthBox, bottomLeft.y + (groundData.row - 1 - groundData.water_position [0] + 0.5f) * heightBox, 0.0f), Quaternion.identity) as GameObject;
			waterGirl = waterGirlRef.GetComponent<Player> ();
			waterGirl.isFireBoy = false;
			waterGirl.setControl (false);

			// Doors use no half-cell y offset, so they stand on the bottom edge of their cell:
			// with 20 rows, a door at row 18 sits one cell above bottomLeft.y.
			GameObject fireDoorRef = Instantiate (prefabFireDoor, new Vector3 (bottomLeft.x + (groundData.fire_finish [1] + 0.5f) * widthBox, bottomLeft.y + (groundData.row - 1 - groundData.fire_finish [0]) * heightBox, 0.0f), Quaternion.identity) as GameObject;
			fireDoor = fireDoorRef.GetComponent<FireDoor> ();

			GameObject waterDoorRef = Instantiate (prefabWaterDoor, new Vector3 (bottomLeft.x + (groundData.water_finish [1] + 0.5f) * widthBox, bottomLeft.y + (groundData.row - 1 - groundData.water_finish [0]) * heightBox, 0.0f), Quaternion.identity) as GameObject;
			waterDoor = waterDoorRef.GetComponent<WaterDoor> ();

			yield return null;

			// Buttons are built before objects so that findButtonById can resolve the button_ref
			// ids read in the object loop.
			int lenButton = objectData ["button"].Count;
			for (int i = 0; i < lenButton; i++) {
				JsonData itemJsonData = objectData ["button"] [i];
				// Levers sit 0.1 cell left of and below their cell's lower-left corner, plus a
				// horizontal offset in cells.
				if ((string)itemJsonData ["type"] == "lever") {
					float offsizeX = (float)((double)itemJsonData ["offsizeX"]);
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] - 0.1f + offsizeX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] - 0.1f) * heightBox;
					GameObject goLever = null;
					Lever _lever = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goLever = Instantiate (prefabLever01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					case 2:
						goLever = Instantiate (prefabLever02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					case 3:
						goLever = Instantiate (prefabLever03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					case 4:
						goLever = Instantiate (prefabLever04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					case 5:
						goLever = Instantiate (prefabLever05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					case 6:
						goLever = Instantiate (prefabLever06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lever = goLever.GetComponentInChildren<Lever> ();
						break;
					}
					// The color code must be 1 to 6; any other value leaves _lever null and this
					// line throws. The joint anchors the lever to fsGround, which the ground
					// batches have set by now.
					_lever.joint.ComponentA = fsGround.gameObject;

					// Levers face left unless the data says "right".
					_lever.initDirection = Direction.Left;
					if ((string)itemJsonData ["direction"] == "right") {
						_lever.initDirection = Direction.Right;
					}
					_lever.idObject = (int)itemJsonData ["id"];
					_lever.Setting ();
					buttons.Add (_lever);
				}
				// Pushers sit on the cell's left edge, 0.4 cell above its bottom, shifted by
				// offsizeX cells.
				if ((string)itemJsonData ["type"] == "pusher") {
					float offsizeX = (float)((double)itemJsonData ["offsizeX"]);
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsizeX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + 0.4f) * heightBox;
					GameObject goPusher = null;
					Pusher _pusher = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goPusher = Instantiate (prefabPusher01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					case 2:
						goPusher = Instantiate (prefabPusher02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					case 3:
						goPusher = Instantiate (prefabPusher03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					case 4:
						goPusher = Instantiate (prefabPusher04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					case 5:
						goPusher = Instantiate (prefabPusher05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					case 6:
						goPusher = Instantiate (prefabPusher06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_pusher = goPusher.GetComponent<Pusher> ();
						break;
					}

					_pusher.joint.ComponentA = fsGround.gameObject;
					_pusher.idObject = (int)itemJsonData ["id"];
					_pusher.Setting ();
					buttons.Add (_pusher);
				}
				// Light pushers move down by offsetY cells, whereas infinite mirrors move up by
				// theirs. Codes 1 to 6 map to purple, green, white, red, blue and yellow, the same
				// mapping the mirrors and beamers use.
				if ((string)itemJsonData ["type"] == "light_pusher") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] - offsetY) * heightBox;

					GameObject goLightPusher = null;
					LightPusher _lightpusher = null;
					switch ((int)itemJsonData ["color"]) {
					case 5:
						goLightPusher = Instantiate (prefabLightPusher05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.Blue;
						break;
					case 2:
						goLightPusher = Instantiate (prefabLightPusher02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.Green;
						break;
					case 1:
						goLightPusher = Instantiate (prefabLightPusher01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.Purple;
						break;
					case 3:
						goLightPusher = Instantiate (prefabLightPusher03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.White;
						break;
					case 4:
						goLightPusher = Instantiate (prefabLightPusher04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.Red;
						break;
					case 6:
						goLightPusher = Instantiate (prefabLightPusher06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_lightpusher = goLightPusher.getOrAddComponent<LightPusher> ();
						_lightpusher.color = TypeColor.Yellow;
						break;
					}
					// A direction string matching none of the four leaves the prefab's own
					// direction.
					if ((string)itemJsonData ["direction"] == "top") {
						_lightpusher.direction = Direction.Top;
					}
					if ((string)itemJsonData ["direction"] == "bottom") {
						_lightpusher.direction = Direction.Bottom;
					}
					if ((string)itemJsonData ["direction"] == "right") {
						_lightpusher.direction = Direction.Right;
					}
					if ((string)itemJsonData ["direction"] == "left") {
						_lightpusher.direction = Direction.Left;
					}
					_lightpusher.idObject = (int)itemJsonData ["id"];
					_lightpusher.Setting ();
					buttons.Add (_lightpusher);
				}

				// Infinite mirrors share the light pusher's color codes and are flagged as mirrors
				// before Setting runs.
				if ((string)itemJsonData ["type"] == "mirror_infinite") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + offsetY) * heightBox;

					GameObject goMirInf = null;
					MirrorInfinite _mirInf = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goMirInf = Instantiate (prefabMirInf01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.Purple;
						break;
					case 2:
						goMirInf = Instantiate (prefabMirInf02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.Green;
						break;
					case 3:
						goMirInf = Instantiate (prefabMirInf03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.White;
						break;
					case 4:
						goMirInf = Instantiate (prefabMirInf04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.Red;
						break;
					case 5:
						goMirInf = Instantiate (prefabMirInf05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.Blue;
						break;
					case 6:
						goMirInf = Instantiate (prefabMirInf06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirInf = goMirInf.getOrAddComponent<MirrorInfinite> ();
						_mirInf.color = TypeColor.Yellow;
						break;
					}

					_mirInf.isMirror = true;
					_mirInf.idObject = (int)itemJsonData ["id"];
					_mirInf.joint.ComponentA = fsGround.gameObject;
					if ((string)itemJsonData ["direction"] == "right") {
						_mirInf.direction = Direction.Right;
					}
					if ((string)itemJsonData ["direction"] == "left") {
						_mirInf.direction = Direction.Left;
					}
					if ((string)itemJsonData ["direction"] == "top") {
						_mirInf.direction = Direction.Top;
					}
					if ((string)itemJsonData ["direction"] == "bottom") {
						_mirInf.direction = Direction.Bottom;
					}
					_mirInf.Setting ();
					buttons.Add (_mirInf);
				}
			}



			yield return null;

			// Each object type reads only the keys it needs; a missing key or a color code with no
			// case makes the later calls throw.
			int lenObjs = objectData ["object"].Count;
			for (int i = 0; i < lenObjs; i++) {
				JsonData itemJsonData = objectData ["object"] [i];
				// Platforms are centred half a cell up from their cell's bottom edge, plus offsets
				// in cells, and rotated by "rotation" degrees about the view axis.
				if ((string)itemJsonData ["type"] == "platform") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float size = (float)(double)itemJsonData ["size"];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + 0.5f + offsetY) * heightBox;
					// The JSON double is cast to float before this exact compare, so 0.4 in the
					// data matches 0.4f and the platform is recentred on its column.
					if (size == 0.4f) {
						_xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f) * widthBox;
					}
					GameObject goPlatform = null;
					Platform _platform = null;

					int rotation = (int)itemJsonData ["rotation"];
					// Unrotated platforms of size 0.52 are centred on their column and set on the
					// cell's bottom edge.
					if (rotation == 0 && size == 0.52f) {
						_xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f) * widthBox;
						_yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					}
					switch ((int)itemJsonData ["color"]) {
					case 6:
						goPlatform = Instantiate (prefabPlatform06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;
						// The y scale is set to the data's size while x keeps the prefab's scale.
						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);

						break;
					case 2:
						goPlatform = Instantiate (prefabPlatform02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;

						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);
						break;
					case 3:
						goPlatform = Instantiate (prefabPlatform03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;

						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);
						break;
					case 4:
						goPlatform = Instantiate (prefabPlatform04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;

						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);
						break;
					case 5:
						goPlatform = Instantiate (prefabPlatform05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;

						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);
						break;
					case 1:
						goPlatform = Instantiate (prefabPlatform01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (rotation, Vector3.forward)) as GameObject;
					
						goPlatform.transform.localScale = new Vector3 (goPlatform.transform.localScale.x, size, 0.0f);
						break;
					}
					_platform = goPlatform.GetComponent<Platform> ();
					_platform.joint.ComponentA = fsGround.gameObject;
					// Travel limits come from limit2, index 1 for vertical moves and 0 for
					// horizontal ones: bottom and left moves fill lowerLimit, top and right moves
					// fill upperLimit, and the other is 0. Only these branches call Setting, so an
					// unknown direction leaves the platform unset.
					if ((string)itemJsonData ["direction"] == "bottom") {
						_platform.idObject = (int)itemJsonData ["id"];
						_platform.direction = Direction.Bottom;
						_platform.upperLimit = 0.0f;
						_platform.lowerLimit = (float)((double)itemJsonData ["limit2"] [1]);
						_platform.Setting ();
					}
					if ((string)itemJsonData ["direction"] == "top") {
						_platform.idObject = (int)itemJsonData ["id"];
						_platform.direction = Direction.Top;
						_platform.upperLimit = (float)((double)itemJsonData ["limit2"] [1]);
						_platform.lowerLimit = 0.0f;
						_platform.Setting ();
					}
					if ((string)itemJsonData ["direction"] == "right") {
						_platform.idObject = (int)itemJsonData ["id"];
						_platform.direction = Direction.Right;
						_platform.upperLimit = (float)((double)itemJsonData ["limit2"] [0]);
						_platform.lowerLimit = 0.0f;
						_platform.Setting ();
					}
					if ((string)itemJsonData ["direction"] == "left") {
						_platform.idObject = (int)itemJsonData ["id"];
						_platform.direction = Direction.Left;
						_platform.upperLimit = 0.0f;
						_platform.lowerLimit = (float)((double)itemJsonData ["limit2"] [0]);
						_platform.Setting ();
					}

					// -1 marks a platform with no button; an id not in buttons gives null.
					int idRefButton1 = (int)itemJsonData ["button_ref_1"];
					int idRefButton2 = (int)itemJsonData ["button_ref_2"];
					if (idRefButton1 != -1) {
						_platform.refButton1 = findButtonById (idRefButton1);
					}
					if (idRefButton2 != -1) {
						_platform.refButton2 = findButtonById (idRefButton2);
					}
					listOfObj.Add (_platform);
				}

				// Sliders are centred on their column and moved down by offsetY cells; the slider
				// joint is anchored to fsGround.
				if ((string)itemJsonData ["type"] == "mirror_slider") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] - offsetY) * heightBox;
					GameObject goMirSlider = null;
					MirrorSlider _mirSlider = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goMirSlider = Instantiate (prefabMirSlider01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					case 2:
						goMirSlider = Instantiate (prefabMirSlider02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					case 3:
						goMirSlider = Instantiate (prefabMirSlider03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					case 4:
						goMirSlider = Instantiate (prefabMirSlider04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					case 5:
						goMirSlider = Instantiate (prefabMirSlider05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					case 6:
						goMirSlider = Instantiate (prefabMirSlider06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_mirSlider = goMirSlider.GetComponentInChildren<MirrorSlider> ();
						break;
					}

					_mirSlider.sliderJoint.ComponentA = fsGround.gameObject;
					int idRefButton = (int)itemJsonData ["button_ref"];
					if (idRefButton != -1) {
						_mirSlider.buttonRef = findButtonById (idRefButton);
					}
					_mirSlider.idObject = (int)itemJsonData ["id"];
					_mirSlider.Setting ();
					listOfObj.Add (_mirSlider);
				}

				// Rotating mirrors take a start angle from the data and face left unless "right"
				// is given.
				if ((string)itemJsonData ["type"] == "mirror_rot") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + offsetY) * heightBox;
					GameObject goMirRot = null;
					RotMirror _mirRot = null;

					switch ((int)itemJsonData ["color"]) {
					case 1:
						goMirRot = Instantiate (prefabMirRot01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.Purple;
						break;
					case 2:
						goMirRot = Instantiate (prefabMirRot02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.Green;
						break;
					case 3:
						goMirRot = Instantiate (prefabMirRot03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.White;
						break;
					case 4:
						goMirRot = Instantiate (prefabMirRot04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.Red;
						break;
					case 5:
						goMirRot = Instantiate (prefabMirRot05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.Blue;
						break;
					case 6:
						goMirRot = Instantiate (prefabMirRot06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_mirRot = goMirRot.getOrAddComponent<RotMirror> ();
						_mirRot.color = TypeColor.Yellow;
						break;
					}

					_mirRot.isMirror = true;
					_mirRot.idObject = (int)itemJsonData ["id"];
					_mirRot.initAngle = (float)(double)itemJsonData ["angle"];
					if ((string)itemJsonData ["direction"] == "right") {
						_mirRot.initDirection = Direction.Right;
					} else {
						_mirRot.initDirection = Direction.Left;
					}
					int idRefButton1 = (int)itemJsonData ["button_ref_1"];
					int idRefButton2 = (int)itemJsonData ["button_ref_2"];
					if (idRefButton1 != -1) {
						_mirRot.refButton1 = findButtonById (idRefButton1);
					}
					if (idRefButton2 != -1) {
						_mirRot.refButton2 = findButtonById (idRefButton2);
					}

					_mirRot.idObject = (int)itemJsonData ["id"];
					_mirRot.Setting ();
					listOfObj.Add (_mirRot);
				}
				// Beamers use no half-cell offsets, so they stand on the lower-left corner of
				// their cell.
				if ((string)itemJsonData ["type"] == "beamer") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1]) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					GameObject goBeamer = null;
					LightBeamer _beamer = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goBeamer = Instantiate (prefabBeamer01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.Purple;
						_beamer.mirrorColor = TypeColor.Purple;
						break;
					case 2:
						goBeamer = Instantiate (prefabBeamer02, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.Green;
						_beamer.mirrorColor = TypeColor.Green;

						break;
					case 3:
						goBeamer = Instantiate (prefabBeamer03, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.White;
						_beamer.mirrorColor = TypeColor.White;
						break;
					case 4:
						goBeamer = Instantiate (prefabBeamer04, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.Red;
						_beamer.mirrorColor = TypeColor.Red;
						break;
					case 5:
						goBeamer = Instantiate (prefabBeamer05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.identity) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.Blue;
						_beamer.mirrorColor = TypeColor.Blue;
						break;
					case 6:
						goBeamer = Instantiate (prefabBeamer06, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_beamer = goBeamer.getOrAddComponent<LightBeamer> ();
						_beamer.color = TypeColor.Yellow;
						_beamer.mirrorColor = TypeColor.Yellow;
						break;
					}
					_beamer.idObject = (int)itemJsonData ["id"];

					string direction = (string)itemJsonData ["direction"];
					if (direction == "right") {
						_beamer.direction = Direction.Right;
					}
					if (direction == "left") {
						_beamer.direction = Direction.Left;
					}
					if (direction == "top") {
						_beamer.direction = Direction.Top;
					}
					if (direction == "bottom") {
						_beamer.direction = Direction.Bottom;
					}

					// button_ref is an array here; each id is resolved in order, and an id not
					// found leaves a null entry. An empty array leaves buttonRef as the prefab had
					// it.
					JsonData itemButJson = itemJsonData ["button_ref"];
					int idRefButton;
					if (itemButJson.Count > 0) {
						_beamer.buttonRef = new Quarafen.Game.Model.Button[itemButJson.Count];
						for (int t = 0; t < itemButJson.Count; t++) {
							idRefButton = (int)itemButJson [t];
							_beamer.buttonRef [t] = findButtonById (idRefButton);
						}
					}
					_beamer.Setting ();
					listOfObj.Add (_beamer);
				}
				// Any direction other than "right" rotates the moving mirror by 90 degrees and
				// marks it Left.
				if ((string)itemJsonData ["type"] == "mirror_moving") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1]) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					GameObject goMovingMirror = null;
					MirrorMoving _movingMirror = null;
					string direction = (string)itemJsonData ["direction"];

					if (direction == "right") {
						goMovingMirror = Instantiate (prefabMovingMirror, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_movingMirror = goMovingMirror.getOrAddComponent<MirrorMoving> ();
						_movingMirror.direction = Direction.Right;
					} else {
						goMovingMirror = Instantiate (prefabMovingMirror, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (90.0f, Vector3.forward)) as GameObject;
						_movingMirror = goMovingMirror.getOrAddComponent<MirrorMoving> ();
						_movingMirror.direction = Direction.Left;
					}
					_movingMirror.idObject = (int)itemJsonData ["id"];
					_movingMirror.Setting ();
					listOfObj.Add (_movingMirror);
				}
				// Same rule as the moving mirror, on the first box prefab with cell offsets;
				// moving_box2 below differs only in using the other box prefab.
				if ((string)itemJsonData ["type"] == "moving_box") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] - offsetY) * heightBox;
					GameObject goMovingBox = null;
					MovingBox _movingBox = null;
					string direction = (string)itemJsonData ["direction"];

					if (direction == "right") {
						goMovingBox = Instantiate (prefabMovingBox, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_movingBox = goMovingBox.getOrAddComponent<MovingBox> ();
						_movingBox.direction = Direction.Right;
					} else {
						goMovingBox = Instantiate (prefabMovingBox, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (90.0f, Vector3.forward)) as GameObject;
						_movingBox = goMovingBox.getOrAddComponent<MovingBox> ();
						_movingBox.direction = Direction.Left;
					}
					_movingBox.idObject = (int)itemJsonData ["id"];
					_movingBox.Setting ();
					listOfObj.Add (_movingBox);
				}
				if ((string)itemJsonData ["type"] == "moving_box2") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] - offsetY) * heightBox;
					GameObject goMovingBox = null;
					MovingBox _movingBox = null;
					string direction = (string)itemJsonData ["direction"];

					if (direction == "right") {
						goMovingBox = Instantiate (prefabMovingBox2, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_movingBox = goMovingBox.getOrAddComponent<MovingBox> ();
						_movingBox.direction = Direction.Right;
					} else {
						goMovingBox = Instantiate (prefabMovingBox2, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (90.0f, Vector3.forward)) as GameObject;
						_movingBox = goMovingBox.getOrAddComponent<MovingBox> ();
						_movingBox.direction = Direction.Left;
					}
					_movingBox.idObject = (int)itemJsonData ["id"];
					_movingBox.Setting ();
					listOfObj.Add (_movingBox);
				}

				// Wind makers are centred on their column on the cell's bottom edge; only color
				// codes 1 and 5 are handled, and "state" gives the starting on or off value.
				if ((string)itemJsonData ["type"] == "wind_maker") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					float size = (float)(double)itemJsonData ["size"];
					GameObject goWindMaker = null;
					WindMaker _windMaker = null;
					switch ((int)itemJsonData ["color"]) {
					case 1:
						goWindMaker = Instantiate (prefabWindMaker01, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_windMaker = goWindMaker.getOrAddComponent<WindMaker> ();
						_windMaker.color = TypeColor.Purple;
						_windMaker.mirrorColor = TypeColor.Purple;
						break;
					case 5:
						goWindMaker = Instantiate (prefabWindMaker05, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
						_windMaker = goWindMaker.getOrAddComponent<WindMaker> ();
						_windMaker.color = TypeColor.Blue;
						_windMaker.mirrorColor = TypeColor.Blue;
						break;
					}
					_windMaker.idObject = (int)itemJsonData ["id"];
					_windMaker.initState = (bool)itemJsonData ["state"];
					_windMaker.size = size;
					string direction = (string)itemJsonData ["direction"];
					if (direction == "right") {
						_windMaker.direction = Direction.Right;
					}
					if (direction == "left") {
						_windMaker.direction = Direction.Left;
					}
					if (direction == "top") {
						_windMaker.direction = Direction.Top;
					}
					if (direction == "bottom") {
						_windMaker.direction = Direction.Bottom;
					}
					int idRefButton1 = (int)itemJsonData ["button_ref_1"];
					if (idRefButton1 != -1) {
						_windMaker.buttonRef = findButtonById (idRefButton1);
					}

					_windMaker.idObject = (int)itemJsonData ["id"];
					_windMaker.Setting ();
					listOfObj.Add (_windMaker);
				}

				// The Roman prefab is centred on its column three and a half cells above the
				// cell's bottom edge.
				if ((string)itemJsonData ["type"] == "roman") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + 3.5f) * heightBox;
					GameObject goRoman = null;
					Roman _roman = null;
					goRoman = Instantiate (prefabRoman, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
					_roman = goRoman.GetComponentInChildren<Roman> ();
					string direction = (string)itemJsonData ["direction"];
					if (direction == "right") {
						_roman.initDirection = Direction.Right;
					}
					if (direction == "left") {
						_roman.initDirection = Direction.Left;
					}

					_roman.idObject = (int)itemJsonData ["id"];
					_roman.Setting ();
					listOfObj.Add (_roman);
				}

				// Balls use the generic BaseObject and stand on the cell's lower-left corner.
				if ((string)itemJsonData ["type"] == "ball") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1]) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					GameObject goBall = null;
					BaseObject _ball = null;
					goBall = Instantiate (prefabBall, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
					_ball = goBall.getOrAddComponent<BaseObject> ();
					_ball.idObject = (int)itemJsonData ["id"];
					_ball.Setting ();
					listOfObj.Add (_ball);
				}

				// Hanging platforms take their anchor offset and platform size from the data
				// before Setting.
				if ((string)itemJsonData ["type"] == "platform_hanging") {
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + 0.5f) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0]) * heightBox;
					GameObject goPlatformHanging = null;
					HangingPlatform _hangingPlatform = null;
					Debug.Log("HangingPlatform LevelBase");
					goPlatformHanging = Instantiate (prefabHangingPlatform, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
					_hangingPlatform = goPlatformHanging.GetComponentInChildren<HangingPlatform> ();

					_hangingPlatform.idObject = (int)itemJsonData ["id"];
					_hangingPlatform.offsetAnchor = (float)((double)itemJsonData ["offset_anchor"]);
					_hangingPlatform.sizePlatform = (float)((double)itemJsonData ["size"]);

					_hangingPlatform.Setting ();
					listOfObj.Add (_hangingPlatform);

				}

				// Text guides are not added to listOfObj, so RestartAll leaves them as they are.
				// Their color is three 0 to 1 components with full alpha.
				if ((string)itemJsonData ["type"] == "text_guide") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + offsetY) * heightBox;
					GameObject goTextGuide = null;
					TextMeshObserver _textGuide = null;
					goTextGuide = Instantiate (prefabTextGuide, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
					_textGuide = goTextGuide.GetComponent<TextMeshObserver> ();

					string text = (string)itemJsonData ["text"];
					Color color = new Color ((float)(double)itemJsonData ["color"] [0], (float)(double)itemJsonData ["color"] [1], (float)(double)itemJsonData ["color"] [2]);

					_textGuide.text = text;
					_textGuide.SetColor (color);
				}

				// Pulleys take two anchor offsets, two distances and two body densities and are
				// set up through Init rather than Setting.
				if ((string)itemJsonData ["type"] == "pulley") {
					float offsetX = (float)(double)itemJsonData ["offset"] [0];
					float offsetY = (float)(double)itemJsonData ["offset"] [1];
					float _xPos = bottomLeft.x + ((int)itemJsonData ["position"] [1] + offsetX) * widthBox;
					float _yPos = bottomLeft.y + (groundData.row - 1 - (int)itemJsonData ["position"] [0] + offsetY) * heightBox;
					GameObject goPulley = null;
					Pulley _pulley = null;
					goPulley = Instantiate (prefabPulley, new Vector3 (_xPos, _yPos, 0.0f), Quaternion.AngleAxis (0.0f, Vector3.forward)) as GameObject;
					_pulley = goPulley.GetComponent<Pulley> ();
					_pulley.offsetAnchor1 = (float)(double)itemJsonData ["offset_anchor_1"];
					_pulley.offsetAnchor2 = (float)(double)itemJsonData ["offset_anchor_2"];
					_pulley.offsetDistance1 = (float)(double)itemJsonData ["offset_distance_1"];
					_pulley.offsetDistance2 = (float)(double)itemJsonData ["offset_distance_2"];
					_pulley.densityBody1 = (float)(double)itemJsonData ["density_1"];
					_pulley.densityBody2 = (float)(double)itemJsonData ["density_2"];
					_pulley.Init ();
					listOfObj.Add (_pulley);
				}
			}
			// Lets a waiting scene transition finish now that the level exists, then shows the
			// diamond counts against the totals counted from the grid.
			yield return null;
			if (TransitionKit.instance != null) {
				TransitionKit.instance.readyToNextScene = true;
			}
			SetCollectedBlue (collectedBlueDiamond);
			SetCollectedRed (collectedRedDiamond);
		}

		/// <summary>
		/// Each state sets the time scale and shows exactly its own UI panel. PLAY and GUIDE run at
		/// time scale 1; PAUSE, FAIL, SAVEME and COMPLETE freeze time, which holds WaitForSeconds
		/// coroutines but not ones that yield null or wait for the end of a frame.
		/// </summary>
		public virtual LevelState State {
			get {
				return _state;
			}
			set {   
				_state = value;
				AdsManager _adsManager = AdsManager.Instance;
				if (_state == LevelState.PAUSE) {
					Time.timeScale = 0;
					if (cameraUI != null) {
						cameraUI.ShowPauseController (true);
						cameraUI.ShowDpad (false);
						cameraUI.ShowPauseButton (false);
						cameraUI.ShowDiamondController (false);
						cameraUI.ShowFailController (false);
						cameraUI.ShowSaveMeController (false);
						cameraUI.ShowCompleteController (false);
                        cameraUI.ShowTutorial(false);
					}

					// Shown while paused and hidden again when the PLAY state is set.
					AndroidUtils.FaceNativeAdsShow ();

				} else if (_state == LevelState.GUIDE) {	
					Time.timeScale = 1;
					if (cameraUI != null) {
						cameraUI.ShowPauseController (false);
						cameraUI.ShowDpad (false);
						cameraUI.ShowPauseButton (false);
						cameraUI.ShowDiamondController (false);
						cameraUI.ShowFailController (false);
						cameraUI.ShowSaveMeController (false);
						cameraUI.ShowCompleteController (false);
						cameraUI.ShowTutorial (true);
					}
				} else if (_state == LevelState.PLAY) {
					
					// Volumes are read from the settings each time PLAY is entered, so changes
					// made while paused take effect on resume; the diamond counts are redrawn as
					// the diamond panel comes back.
					float soundVolume = 0f;
					float musicVolume = 0f;
					if (PlayerPrefsX.GetBool (GameConfig.ON_SOUND_KEY, true)) {
						soundVolume = 1;
					}

					if (PlayerPrefsX.GetBool (GameConfig.ON_MUSIC_KEY, true)) {
						musicVolume = 1;
					}
					if (SoundKit.instance != null && SoundKit.instance.backgroundSound != null) {
						SoundKit.instance.backgroundSound.audioSource.volume = musicVolume;
					}
					if (SoundKit.instance != null) {
						SoundKit.instance.soundEffectVolume = soundVolume;
					}

					Time.timeScale = 1;
					if (cameraUI != null) {
						cameraUI.ShowPauseController (false);
						cameraUI.ShowDpad (true);
						cameraUI.ShowPauseButton (true);
						cameraUI.ShowDiamondController (true);
						cameraUI.ShowFailController (false);
						cameraUI.ShowSaveMeController (false);
						cameraUI.ShowCompleteController (false);
						cameraUI.ShowTutorial (false);
						SetCollectedBlue (collectedBlueDiamond);
						SetCollectedRed (collectedRedDiamond);
					}

					AndroidUtils.FaceNativeAdsHide ();

				} else if (_state == LevelState.FAIL) {

					if (SoundKit.instance != null && SoundKit.instance.backgroundSound != null) {
						
						SoundKit.instance.backgroundSound.audioSource.volume = 0;
					}

					if (SoundKit.instance != null) {
						SoundKit.instance.playOneShot (SoundPool.Instance.gameOver, 1);
					}

					Time.timeScale = 0;
					// Counts deaths across sessions, starting from 1 when nothing is stored: a
					// first fail stores 2. The video shows when the new count is a multiple of
					// GameConfig.MAX_DEATHS.
					int numberDeath = PlayerPrefs.GetInt (GameConfig.NUMBER_DEATH_KEY, 1);
					numberDeath++;
					Debug.Log ("numberDeath" + numberDeath);
					if (numberDeath % GameConfig.MAX_DEATHS == 0) {
						Debug.Log ("ShowVideoLog");
						AndroidUtils.ShowVideo ();
					}
					PlayerPrefs.SetInt (GameConfig.NUMBER_DEATH_KEY, numberDeath);

					if (cameraUI != null) {
						cameraUI.ShowPauseController (false);
						cameraUI.ShowDpad (false);
						cameraUI.ShowPauseButton (false);
						cameraUI.ShowDiamondController (false);
						cameraUI.ShowSaveMeController (false);
						cameraUI.ShowFailController (true);
						cameraUI.ShowCompleteController (false);
						cameraUI.ShowTutorial (false);
					}

				} else if (_state == LevelState.SAVEME) {

					if (SoundKit.instance != null && SoundKit.instance.backgroundSound != null) {
						SoundKit.instance.backgroundSound.audioSource.volume = 0;
					}
					if (SoundKit.instance != null) {
						SoundKit.instance.playOneShot (SoundPool.Instance.gameOver, 1);
					}

					Time.timeScale = 0;
					// Raising saveMeCount here is what makes a later Fail choose FAIL once the
					// limit is reached.
					saveMeCount++;
					if (cameraUI != null) {
						cameraUI.ShowPauseController (false);
						cameraUI.ShowDpad (false);
						cameraUI.ShowPauseButton (false);
						cameraUI.ShowDiamondController (false);
						cameraUI.ShowFailController (false);
						cameraUI.ShowSaveMeController (true);
						cameraUI.ShowCompleteController (false);
						cameraUI.ShowTutorial (false);
					}

				} else if (_state == LevelState.COMPLETE) {

					if (SoundKit.instance != null && SoundKit.instance.backgroundSound != null) {
						SoundKit.instance.backgroundSound.audioSource.volume = 0;
					}
					if (SoundKit.instance != null) {
						SoundKit.instance.playOneShot (SoundPool.Instance.finish1, 1);
					}

					Time.timeScale = 0;
					if (cameraUI != null) {
						cameraUI.ShowPauseController (false);
						cameraUI.ShowDpad (false);
						cameraUI.ShowPauseButton (false);
						cameraUI.ShowDiamondController (false);
						cameraUI.ShowFailController (false);
						cameraUI.ShowSaveMeController (false);
						cameraUI.ShowCompleteController (true);
						cameraUI.ShowTutorial (false);
					}
					// Shows the interstitial that StartEvent or RestartAll loaded, only on levels
					// marked for ads.
					if (_adsManager != null && groundData != null && groundData.is_ads) {
						// Show ads Interstitial
						_adsManager.showInterstitial();
					}
				}
			}
		}

		/// <summary>
		/// Midpoint of the two players in x and y, or the origin when either is missing; z is never
		/// written and stays 0. One field is reused, and since Vector3 is a struct each caller gets
		/// a copy.
		/// </summary>
		public Vector3 MidOfPlayer {
			get {
				if (fireBoy == null || waterGirl == null) {
					_midOfPlayer.x = 0.0f;
					_midOfPlayer.y = 0.0f;
					return _midOfPlayer;
				}
				_midOfPlayer.x = (fireBoy.transform.position.x + waterGirl.transform.position.x) * 0.5f;
				_midOfPlayer.y = (fireBoy.transform.position.y + waterGirl.transform.position.y) * 0.5f;
				return _midOfPlayer;
			}
		}

		/// <summary>
		/// Linear search returning the first button with the id, so with duplicate ids the one
		/// added first wins; returns null when none matches.
		/// </summary>
		private Quarafen.Game.Model.Button findButtonById (int objectId)
		{
			Quarafen.Game.Model.Button _re = null;
			if (buttons.Count > 0) {
				for (int i = 0; i < buttons.Count; i++) {
					Quarafen.Game.Model.Button item = buttons [i];
					if (item.idObject == objectId) {
						_re = item;
						break;
					}
				}
			}
			return _re;
		}

		// Use this for initialization
		void Start ()
		{
			// Both cameras are found by tag; the game camera is initialised before the level is
			// drawn.
			cameraGame = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<CameraController> ();
			if (cameraGame != null) {
				cameraGame.Init ();
			}
			cameraUI = GameObject.FindGameObjectWithTag ("UICamera").GetComponent<CameraUI> ();

			// Level ids are zero-based in GameConfig but resources are numbered from 1, so id 0
			// loads "Text/1".
			LoadData ("" + (GameConfig.currentLevelId + 1));

			// DrawMap runs until its first yield now and finishes over the following frames, after
			// the state below is set.
			StartCoroutine (DrawMap ());

			StartEvent ();

			// The first level opens in GUIDE so the tutorial shows; every other level starts in
			// PLAY.
			if (GameConfig.currentLevelId+1 != 1) {
				State = LevelState.PLAY;
			} else {
                State = LevelState.GUIDE;
            }
        }

        // Update is called once per frame
        void Update ()
		{
			UpdateEvent ();
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
				if (Input.GetKey (KeyCode.Escape)) {
					if (State == LevelState.PAUSE) {
						State = LevelState.PLAY;
					} 
				}
			}
		}

		public void receiveDataFromNative (string value)
		{
			Debug.Log ("receiveDataFromNative");
			Debug.Log ("value: " + value);
			Debug.Log ("=====================");
		}


		/// <summary>
		/// Starts a half-second fade, then revives the players through SaveMe, which releases the
		/// transition when done.
		/// </summary>
		public void SaveMeLevel ()
		{						
			FadeColorTransition fadeTran = new FadeColorTransition ();
			fadeTran.duration = 0.5f;

			TransitionKit.instance.transitionWithDelegate (fadeTran);

			StartCoroutine (SaveMe ());

		}

		/// <summary>
		/// Only players that are dead are revived; one frame later play resumes. Yielding null
		/// keeps working while SAVEME has time frozen.
		/// </summary>
		public IEnumerator SaveMe ()
		{
			if (fireBoy != null && fireBoy.alive == false) {
				fireBoy.SaveMe ();
			}

			if (waterGirl != null && waterGirl.alive == false) {
				waterGirl.SaveMe ();
			}

			yield return null;

			State = LevelState.PLAY;
			TransitionKit.instance.readyToNextScene = true;

		}

		/// <summary>
		/// Same fade as SaveMeLevel, but rebuilds the whole level in place through RestartAll
		/// instead of reloading the scene.
		/// </summary>
		public void RestartLevel ()
		{						
			FadeColorTransition fadeTran = new FadeColorTransition ();
			fadeTran.duration = 0.5f;

			TransitionKit.instance.transitionWithDelegate (fadeTran);

			StartCoroutine (RestartAll ());

		}

		/// <summary>
		/// Runs in phases: kill the players and remove the bodies of doors, buttons and objects,
		/// then their joints; after the frame ends, restart everything, then rebuild the joints so
		/// they attach to the restarted bodies. Collected diamonds, isFinish and saveMeCount are
		/// reset, but diamond totals are kept.
		/// </summary>
		public IEnumerator RestartAll ()
		{
			if (fireBoy != null) {
				fireBoy.KillToRestart ();
			}

			if (waterGirl != null) {
				waterGirl.KillToRestart ();
			}
			if (fireDoor != null) {
				fireDoor.RemoveFsBody ();
			}
			if (waterDoor != null) {
				waterDoor.RemoveFsBody ();
			}
			if (buttons != null) {
				for (int i = 0; i < buttons.Count; i++) {
					BaseObject item = buttons [i].GetComponent<BaseObject> ();
					if (item != null) {
						item.RemoveFsBody ();
					}
				}
			}

			if (listOfObj != null) {
				for (int i = 0; i < listOfObj.Count; i++) {
					BaseObject item = listOfObj [i].GetComponent<BaseObject> ();
					if (item != null) {
						item.RemoveFsBody ();
					}
				}
			}    

			// Joints are removed after all bodies, for buttons first and then objects.
			if (buttons != null) {
				for (int i = 0; i < buttons.Count; i++) {
					FSJointComponent[] joints = buttons [i].GetComponents<FSJointComponent> ();
					if (joints != null) {
						for (int j = 0; j < joints.Length; j++) {
							joints [j].RemoveJoint ();
						}
					}
				}
			}	

			if (listOfObj != null) {
				for (int i = 0; i < listOfObj.Count; i++) {
					FSJointComponent[] joints = listOfObj [i].GetComponents<FSJointComponent> ();
					if (joints != null) {
						for (int j = 0; j < joints.Length; j++) {
							joints [j].RemoveJoint ();
						}
					}
				}
			}

			// Waits for the end of the frame between teardown and rebuild; this wait is
			// frame-based, so it also completes while time is frozen.
			yield return new WaitForEndOfFrame ();
			if (fireBoy != null) {
				fireBoy.Restart ();
			}
			if (waterGirl != null) {
				waterGirl.Restart ();
			}
			if (fireDoor != null) {
				fireDoor.Restart ();
			}
			if (waterDoor != null) {
				waterDoor.Restart ();
			}

			if (buttons != null) {
				for (int i = 0; i < buttons.Count; i++) {
					BaseObject item = buttons [i].GetComponent<BaseObject> ();
					if (item != null) {
						item.Restart ();
					}
				}
			}
			if (listOfObj != null) {
				for (int i = 0; i < listOfObj.Count; i++) {
					BaseObject item = listOfObj [i].GetComponent<BaseObject> ();
					if (item != null) {
						item.Restart ();
					}
				}
			}

			// Joints are rebuilt only after every body has restarted.
			if (buttons != null) {
				for (int i = 0; i < buttons.Count; i++) {
					FSJointComponent[] joints = buttons [i].GetComponents<FSJointComponent> ();
					if (joints != null) {
						for (int j = 0; j < joints.Length; j++) {
							joints [j].InitJoint ();
						}
					}
				}
			}	

			if (listOfObj != null) {
				for (int i = 0; i < listOfObj.Count; i++) {
					FSJointComponent[] joints = listOfObj [i].GetComponents<FSJointComponent> ();
					if (joints != null) {
						for (int j = 0; j < joints.Length; j++) {
							joints [j].InitJoint ();
						}
					}
				}
			}
			yield return null;

            // Load Ads
            if (groundData.is_ads)
            {
                AdsManager _adsManager = AdsManager.Instance;
                if (_adsManager != null)
                {
                    _adsManager.LoadInterstitialAd();
                }
            }

			// Counts go back to zero against unchanged totals, since diamonds in listOfObj were
			// restarted above.
			SetCollectedBlue (0);
			SetCollectedRed (0);
			isFinish = false;
			saveMeCount = 0;
			
            State = LevelState.PLAY;
			
            TransitionKit.instance.readyToNextScene = true;
		}
	}
}
