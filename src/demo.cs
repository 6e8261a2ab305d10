/*
 * Runs a dice-rolling scene on Android: it reads touches, tilt and shake, rolls the dice on the
 * active table, scores the result and shows it. Awake restores saved state from PlayerPrefs, and
 * Start fixes the screen layout and calls the Java activity through launch. After that, Update,
 * FixedUpdate and OnGUI route input according to the static mode, one of the MODE_ constants,
 * which SetMode changes. Each roll starts the Results coroutine. Results waits for the dice to
 * stop, scores each dice group, shows the totals and adds a line to the history, which is sent to
 * the Java side joined by ';'. SaveState writes everything back when the app pauses or quits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class demo : MonoBehaviour
{
	/// <summary>
	/// Saved as bundle_version; loadState wipes all prefs when the stored value differs, so raising
	/// this discards every saved setting.
	/// </summary>
	public const int CODE_VERSION = 23;
	/// <summary>
	/// Cap on dice present, checked by countdType before each die is added from the gallery.
	/// </summary>
	public const int MAX_DICE_NUMBER = 20;
    /// <summary>
    /// Pixel height of the ad band, set by setAds; the walls, the panel positions and the
    /// remove-mode buttons are pushed up by it.
    /// </summary>
    public static int adsHeight = 0;
	public const int MODE_GALLERY = 1;
	public const int MODE_ROLL = 2;
	public const int MODE_REMOVE = 3;
	public const int MODE_DICE_SHTORKA = 4;
	public const int MODE_ROLL_SHTORKA = 5;
	
	public static int mode = 0; //1-gallery, 2-roll, 3-remove 4-dice shtorka 5-roll shtorka
	private bool isAds = false;
	/// <summary>
	/// True while a Wait coroutine runs; Results, the shake handler and the tap handlers check it
	/// so that only one Wait and one blind draw start per roll.
	/// </summary>
	public static bool waiting = false;

	private Vector3 gravity = new Vector3(0f, -1f, 0f);
	public static int table = 1;
  	/// <summary>
  	/// Last accelerometer reading; FixedUpdate subtracts it from the new reading to measure a
  	/// shake.
  	/// </summary>
  	public static Vector3 pacc = Vector3.zero;
  	public static Vector3 diff = Vector3.zero;
	
	/// <summary>
	/// Time of the first tap of a pending double tap; a second tap within 0.5 s of it rolls.
	/// </summary>
	private float tapTm = 0f;
  	private bool tapped = false;
	public static float vibro_time = Time.time;
	public static float sound_time = Time.time;
	
	/// <summary>
	/// Time scale saved before pausing, restored on resume; it stays 0 until the first pause stores
	/// one.
	/// </summary>
	private float ts;
	/// <summary>
	/// Screen size cached for layout; orientScreen refreshes both values when the orientation
	/// changes.
	/// </summary>
	private int w = Screen.width;
	private int h = Screen.height;
	public Dice dice;
	public gallery gall;
	public tables tbl;
	public newfaceloader fl;
	public static bool paused = false;
	private Vector3 dir;
	/// <summary>
	/// Multiplier for Physics.gravity; parsePrefs picks 10, 50 or 100.
	/// </summary>
	private int gravStrength = 50;
	public static bool useVibration = true;
	private bool useGravity = false;
	private bool useFreeze = false;
	public static int dieSize = 5;
	public Texture plus, minus, minus2, minus3, dots, lines, playpause, adsplace;
	/// <summary>
	/// Name of the die under the finger from touch-down until release, drag or long press; null
	/// when no die is held.
	/// </summary>
	private string selname;
	private Vector2 touchStartPos;
  	private float touchStartTime;
	public static bool useShake = true;
	public static bool useReshake = true;
	public static bool useSound = true;
	
	private static AndroidJavaClass jc;
	private static AndroidJavaObject jo;
	private bool showFullInfo = true;
	public static bool showTotal = true;
	private bool rollByDoubleTap = true;
	public static bool useNarrowScreen = true;
	public static bool shtorka_gallery = false;
	public static bool shtorka_roll = false;
	private bool useFreezeByLongTap = true;
	/// <summary>
	/// Threshold on the squared change of acceleration between physics steps; a shake rolls the
	/// dice when the change exceeds it.
	/// </summary>
	private float accelSens = 0.5f; //0.1 - very sensetive	
	private int scrOrient = 1; // 0 - landscape 1 - portrait
	
	/// <summary>
	/// When above zero, a die is highlighted if its value is among this many highest values of its
	/// type.
	/// </summary>
	private int highlightSuccesses = 0;
	private TextMesh txt1;
	public GameObject p_sel, btn;
	public LinkedSpriteManager spriteMan;
	private Vector3 pSize;
	
	public static bool showSliderPanelRoll = true;
	public static bool showSliderPanelGall = true;
	public static bool newRoll = true;
	public static float rollTm = 0f;
	public GameObject plane, wall1, wall2 ,wall3, wall4, floor;
	public GameObject menuPanel;
	public GameObject gallCamera, rollCamera;
	/// <summary>
	/// World point at the far corner of the roll camera's view, recomputed by orientScreen for each
	/// orientation.
	/// </summary>
	public static Vector3 urBound;
	/// <summary>
	/// Appended to texture names, so "textures/pause" + theme loads the variant for the current
	/// theme.
	/// </summary>
	public static string theme = "_l"; //light - _l, dark - _s. default = _l
	RaycastHit hit;
	Vector3 mp;
	private bool showDate = false;
	public static bool p_mode = true;
	
	private static Dictionary<string, int> bo;
	
	float dt;
	
	private Vector3 F = Vector3.zero;
	/// <summary>
	/// Newest roll last; Results keeps at most 100 entries, and each entry is the details, total
	/// and time joined by "##".
	/// </summary>
	private List<string> history = new List<string>();
	/// <summary>
	/// Sprites keyed "p1".."p7" for the table selectors and by button name for the controls.
	/// </summary>
	protected Dictionary<string, Sprite> controlsSprites = new Dictionary<string, Sprite>();
	
	void OnGUI(){
		switch(mode){
			case MODE_GALLERY:
				break;
			case MODE_ROLL:
				
				// The buttons are sized from the shorter screen side, so they stay the same size
				// in both orientations.
				int maxside = Mathf.Min(w,h);
				//Dots
				if(shtorka3.pos < 2){
				// These buttons are drawn only while shtorka3.pos is below 2; the pause overlay
				// below is drawn regardless.
				if(GUI.Button(new Rect(w - 0.13f * maxside, maxside / 40, maxside / 9, maxside / 9), dots, new GUIStyle())){
					jo.Call("openMenu");
				}
				//Lines
				if(GUI.Button(new Rect(maxside / 30, maxside / 40, maxside / 9, maxside / 9), lines, new GUIStyle())){
					jo.Call("openHistory", string.Join(";", history.ToArray()));
				}
				//Pause
				if(GUI.Button(new Rect(w - 0.23f * maxside, maxside / 40, maxside / 9, maxside / 9), playpause, new GUIStyle())){
					// Pausing stores the current time scale in ts and sets it to 0; resuming
					// restores ts. The icon switches between play and pause in the current theme.
					if(!paused){
						ts = Time.timeScale;
						Time.timeScale = 0f;
						playpause = Resources.Load("textures/play"+theme) as Texture;
						paused = true;
					} else {
						Time.timeScale = ts;
						playpause = Resources.Load("textures/pause"+theme) as Texture;
						paused = false;
					}
				}
				}
				if(paused){
					GUI.Box(new Rect(w / 4, 5 * h / 11, w / 2, w / 5), Resources.Load("textures/pause") as Texture, new GUIStyle());
				}
				break;
			case MODE_REMOVE:
				 maxside = Mathf.Min(w,h);
				// The buttons sit above the ad band or above a 0.08 margin, whichever is higher.
				// For example, w=1080, h=1920 and adsHeight=100 give maxside=1080, max(86.4,
				// 100)=100, so y = 1920-100-108 = 1712.
				if(GUI.Button(new Rect(0.08f * maxside, h - Mathf.Max(0.08f * maxside, adsHeight) - 0.1f * maxside, maxside / 9, maxside / 9), minus3, new GUIStyle())){
					SetMode(MODE_ROLL);
				}
				//minus
				if(GUI.Button(new Rect(w - 0.18f * maxside, h - Mathf.Max(0.08f * maxside, adsHeight) - 0.1f * maxside, maxside / 9, maxside / 9), minus2, new GUIStyle())){
					dice.removeDiceOnTable(table);
				}
				break;
		}
	}
	
	/// <summary>
	/// Lays out the scene for portrait (pmode true) or landscape: it sets the plane rotation and
	/// scale, the roll camera, the gallery border markers, the wall angles and positions, and
	/// urBound. It also swaps which of shtorka1 and shtorka2 is enabled.
	/// </summary>
	private void orientScreen(bool pmode){
		w = Screen.width;
		h = Screen.height;
		shtorka3.initShtorka();
		// The gallery camera is enabled only long enough to turn viewport edges into world
		// positions for the border markers, then disabled again.
		if(pmode){
			plane.transform.eulerAngles = new Vector3(0,180,0);
			GameObject.Find("/PageSelectors").transform.position = new Vector3(0,0,0);
			p_mode = true;
			GetComponent<shtorka2>().enabled = false;
			GetComponent<shtorka1>().enabled = true;
			//get orthographic rect borders for gallery
			
			//Camera 0
			rollCamera.camera.fieldOfView = 56;
			rollCamera.transform.position = new Vector3(0f, 30f, 0f);
			
			//Camera 1
			GameObject.Find("/PageSelectors").transform.localScale = new Vector3(1,1,1);
			gallCamera.camera.enabled = true;
			Vector3 p = gallCamera.camera.ViewportToWorldPoint(new Vector3(0,0.1f,6));
			GameObject.Find("leftborder").transform.position = new Vector3(-16f, 7f, p.z + 0.02f);
			p = gallCamera.camera.ViewportToWorldPoint(new Vector3(1,0.1f,6));
			GameObject.Find("rightborder").transform.position = new Vector3(-16f,7f,p.z);
			gallCamera.camera.enabled = false;
			
			wall1.transform.eulerAngles = new Vector3(27.4f,0f,0f);
			wall2.transform.eulerAngles = new Vector3(-17f,90f,0f);
			wall3.transform.eulerAngles = new Vector3(-27.4f,0f,0f);
			wall4.transform.eulerAngles = new Vector3(17f,90f,0f);
			
			wall2.transform.localPosition = new Vector3(9.4f,2f,0f);
			wall4.transform.localPosition = new Vector3(-9.4f,2f,0f);
			
			// The plane is scaled from the size cached in Start, not from its current scale, so
			// repeated orientation changes don't compound. For example, 1080x1920 gives pSize.x *
			// 1080/1152 = 0.9375 * pSize.x.
			plane.transform.localScale = new Vector3(pSize.x * w/(h*0.6f),pSize.y,pSize.z);
			if(isAds) wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * adsHeight / h);
			if(useNarrowScreen){
				wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * (adsHeight) / h+3.536f);
				wall3.transform.position = new Vector3(0,2f,12.36f);
			} else {
				wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * (adsHeight) / h);
				wall3.transform.position = new Vector3(0,2f,-15.36f + 30.72f);
			}
			// Depth 33 here and 63 in landscape are the distances at which the camera corner is
			// projected to give urBound.
			urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1,1,33));
			// The floor sits above the dice by their size, so it must be moved again whenever
			// dieSize changes, as parsePrefs does.
			GameObject.Find("floor").transform.position = new Vector3(0,3.5f + dieSize,0);
		} else {
			plane.transform.eulerAngles = new Vector3(0,90,0);
			GameObject.Find("/PageSelectors").transform.position = new Vector3(0f,0f,-7f);
			GameObject.Find("/PageSelectors").transform.localScale = new Vector3(2,1,1.6f);
			rollCamera.camera.fieldOfView = 28f;
			rollCamera.transform.Translate(new Vector3(0f, 30f, 0f),Space.World);
			
			p_mode = false;
			GetComponent<shtorka1>().enabled = false;
			GetComponent<shtorka2>().enabled = true;
			wall1.transform.eulerAngles = new Vector3(-9.1f,0f,0f);
			wall2.transform.eulerAngles = new Vector3(13.8f,90f,0f);
			wall3.transform.eulerAngles = new Vector3(9.1f,0f,0f);
			wall4.transform.eulerAngles = new Vector3(-13.8f,90f,0f);
			
			wall2.transform.localPosition = new Vector3(0f,2f,14.8f);
			wall4.transform.localPosition = new Vector3(0f,2f,-14.8f);
			if(isAds) wall1.transform.localPosition = new Vector3(10-20f*(adsHeight)/h,2f,0);
			if(useNarrowScreen){
				wall1.transform.localPosition = new Vector3(8.1f,2f,0);
				wall3.transform.localPosition = new Vector3(-7.5f+20f*(adsHeight)/h,2f,0);
			} else {
				wall1.transform.localPosition = new Vector3(10f,2f,0);
				wall3.transform.localPosition = new Vector3(-10f+20f*(adsHeight)/h,2f,0);
			}

			gallCamera.camera.enabled = true;
			Vector3 p = gallCamera.camera.ViewportToWorldPoint(new Vector3(0,0.1f,6));
			GameObject.Find("leftborder").transform.position = new Vector3(-16f, 7f, p.z);
			p = gallCamera.camera.ViewportToWorldPoint(new Vector3(1,0.1f,6));
			GameObject.Find("rightborder").transform.position = new Vector3(-16f, 7f, p.z);
			gallCamera.camera.enabled = false;
			
			plane.transform.localScale = new Vector3(pSize.x * 1.5f,pSize.y,pSize.z * (1f*w/h));
			urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1,1,63));
		}
	}
	// Use this for initialization
	void Start(){
		// Cached before orientScreen runs, because orientScreen derives the plane's scale from
		// this original value each time.
		pSize = plane.transform.localScale;
		
		Screen.sleepTimeout = 0; //turn off display sleeping
		Screen.autorotateToPortrait = true;
		// Lays out for portrait first; Update switches to landscape on the next frame if the
		// screen is wider than tall.
		setScreenOrientation(true);
		gallCamera.camera.enabled = false;
		launch();
		mode = MODE_ROLL;
	}
	
	public static void setPage(){
	}
	
	public void SetMode(int pMode){
		// The mode field is assigned only after this switch, so checks of mode inside it still see
		// the mode being left.
		switch(pMode) {			//mode 1
			case MODE_GALLERY:
				if(!p_mode) GetComponent<shtorka3>().enabled = false;
				if(paused){
					Time.timeScale = ts;
					paused = false;
				}
				gall.activateGallery();
				GameObject.Find("guitext2").guiText.enabled = false;
				// One die is queued for adding from the gallery only while the table holds fewer
				// than MAX_DICE_NUMBER dice.
				guitext3.diceNum = (dice.countdType(string.Empty) < MAX_DICE_NUMBER) ? 1 : 0;
				
				gallCamera.camera.enabled = true;
				dice.disableDice(table);
				
			break;
		//mode 2
			case MODE_ROLL:
				if(paused){
					Time.timeScale = ts;
					paused = false;
				}
				// A shake is measured from now, not from a tilt made in another mode.
				pacc = Input.acceleration;
				// Entering roll mode always restarts time if it was paused and starts Results, so
				// the display refreshes for the dice now on the table.
				GameObject.Find("guitext2").guiText.enabled = true;
				if(mode ==  MODE_GALLERY){
					gallCamera.camera.enabled = false;
					
					dice.enableDice(table);
					gall.deactivateGallery();
				}
				
				GetComponent<shtorka3>().enabled = true;
				shtorka3.sliderPanelPull = false;
				// Leaving remove mode clears it on the dice; the pause that remove mode set is
				// undone above.
				if(mode == MODE_REMOVE){
					dice.unsetRemoveMode(table);
				}
				StartCoroutine("Results");
			break;
		//mode 3
			case MODE_REMOVE:			
				// Remove mode freezes physics so dice hold still while the user taps them; ts
				// keeps the scale for the return to roll mode.
				if(!paused){
					ts = Time.timeScale;
					Time.timeScale = 0f;
					paused = true;
				}
				GameObject.Find("guitext2").guiText.enabled = false;
				dice.setRemoveMode(table);
			break;
		}
		
		mode = pMode;
		
		// The Java side is told the new mode after every call, including when the mode does not
		// change.
		jo.Call("setMode", mode);
	}
	
	public void setTableBG(string BG){
		tbl.setTableBG(BG);
	}
	
	/// <summary>
	/// Takes the ad height as a decimal string; int.Parse throws on other text. The panel rests at
	/// the ad height, and its middle stop is one eighth of the screen above that. For example, 100
	/// on a 1920-pixel screen gives midPosition 340.
	/// </summary>
	private void setAds(string adsHeight){
		demo.adsHeight = int.Parse(adsHeight);
		shtorka3.startPosition = demo.adsHeight;
		shtorka3.midPosition = shtorka3.startPosition + Screen.height / 8;
		shtorka3.boxPos = shtorka3.midPosition;
		// In landscape the ads move the far wall, as orientScreen places it.
		if(!p_mode) wall3.transform.localPosition = new Vector3((useNarrowScreen ? -7.5f : -10f)+20f*(demo.adsHeight)/Screen.height,2f,0);
		else wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * (demo.adsHeight)/Screen.height);
	}
	
	/// <summary>
	/// Handles command strings from the Java side. Any string that is not one of the known commands
	/// is taken as a ';'-separated settings record and passed to parsePrefs.
	/// </summary>
	private void JavaMessage(string message){
		if(message == "menu1"){
			changeCamera();
		}
		else if(message == "dice_select"){
			SetMode(MODE_GALLERY);
		}
		else if(message == "enable_menu"){
		}
		else if(message == "clear_history"){
			history.Clear();
		}
		else if(message == "set_ru"){
		}
		else if(message == "open_history"){
			jo.Call("openHistory", string.Join(";", history.ToArray()));
		}
		else if(message == "escape_pressed"){
			// Back first closes an open panel (endPosition goes to midPosition). Only when the
			// panel is not open does it return from gallery or remove mode to roll mode.
			if(mode == MODE_GALLERY || mode == MODE_REMOVE){
				if(shtorka3.boxPos == shtorka3.endPosition){
					shtorka3.boxPos = shtorka3.midPosition;
					return;
				}
				if(mode != MODE_ROLL){
					SetMode(MODE_ROLL);
				}
			} else if(mode == MODE_ROLL){
				if(shtorka3.boxPos == shtorka3.endPosition){
					shtorka3.boxPos = shtorka3.midPosition;
					return;
				}
			}
		} else if(message == "menu_pressed"){
			if(mode == MODE_GALLERY){
				// The menu key toggles the panel in gallery mode but opens the Java menu in roll
				// mode.
				shtorka3.boxPos = (shtorka3.boxPos == shtorka3.endPosition) ? shtorka3.midPosition : shtorka3.endPosition;
			} else if(mode == MODE_ROLL){
				jo.Call("openMenu");
			}
		} else if(message == "saveloadtable_pressed"){
			shtorka3.boxPos = shtorka3.endPosition;
		} else {
			parsePrefs(message);
		}
	}
	
	
	public static void vibrate(){
		jo.Call("vibrateOnColl");
	}

	public static void launch(){
		// Obtains the current Android activity through UnityPlayer; jo is used by every later Java
		// call, so this must run before SetMode, vibrate or any menu call.
		jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("Launch", new object[0]); 
	}
	
	public void OnApplicationQuit(){
		SaveState();
	}
	
	public void OnApplicationPause(){
		SaveState();
	}
	
	/// <summary>
	/// Serialises the tables, dice types, backgrounds, groups, active table and history into
	/// PlayerPrefs; CODE_VERSION is stored with them for the check in loadState.
	/// </summary>
	private void SaveState(){

		string strTables = tbl.getTablesState();
		string strDiceTypes = dice.getDiceTypes();
		string strBGs = tbl.getBGs();
		PlayerPrefs.SetString("tables",strTables);
		PlayerPrefs.SetString("dice_types",strDiceTypes);
		PlayerPrefs.SetString("tables_BG",strBGs);
		PlayerPrefs.SetString("dGroups",dice.getDiceGroups());
		PlayerPrefs.SetInt("active_table", table);
		PlayerPrefs.SetInt("bundle_version", CODE_VERSION);
		
		PlayerPrefs.SetString("cTables",dice.getCurrentTables());
		PlayerPrefs.SetString("sTables",tbl.getSavedTables());
		PlayerPrefs.SetString("history",string.Join(";", history.ToArray()));
	}

	private void loadState(){
		// A missing or different stored version deletes every key, so the loads below then read
		// defaults.
		if(PlayerPrefs.GetInt("bundle_version") != CODE_VERSION){
			PlayerPrefs.DeleteAll();
		}
		string strDiceTypes = PlayerPrefs.GetString("dice_types");
		string strGroups = PlayerPrefs.GetString("dGroups");
		string strDice = PlayerPrefs.GetString("dice");
		string tables = PlayerPrefs.GetString("tables");
		string strBGs = PlayerPrefs.GetString("tables_BG");
		
		dice.loadDiceTypes(strDiceTypes);
		tbl.loadSavedTables(PlayerPrefs.GetString("sTables"));
		tbl.loadBGs(strBGs);
		dice.loadDiceGroups(strGroups);
		// The page selectors must exist before setActiveTable below, since it looks up their
		// sprites in controlsSprites.
		initPageSelectors();
		tbl.loadTablesState(tables);
		dice.loadCurrentTables(PlayerPrefs.GetString("cTables"));
		// Defaults to table 1 when no active table was saved.
		setActiveTable(PlayerPrefs.GetInt("active_table", 1));
		
		history = new List<string>(PlayerPrefs.GetString("history").Split(';'));
	}
	
	private void Awake(){
	    tbl = new tables();
		fl = new newfaceloader();
		loadState();
	}
	
	private void setActiveTable(int newTable){
		// The selector stored under the current value of table gets its inactive image before the
		// new one is highlighted.
		Sprite s = controlsSprites["p"+table];
		s.lowerLeftUV = spriteMan.PixelCoordToUVCoord(768,128);
	
		tbl.setActiveTable(newTable);
		//set prefs masks: new white, old border.
		StartCoroutine(animatePageSel(newTable));

		//disable previos tables
		foreach(KeyValuePair<int,table> entry in tables.tableList){
			if(entry.Key != newTable) dice.disableDice(entry.Key);
		}
      	//enable current table
      	dice.enableDice(newTable);
      	StartCoroutine("Results");
	}
	
	/// <summary>
	/// Shows the chosen table's selector with the active image and widens it from 0.5 to 1.0 of its
	/// width in six steps of 0.1.
	/// </summary>
	IEnumerator animatePageSel(int table){
      	Sprite s = controlsSprites["p"+table];
		s.lowerLeftUV = spriteMan.PixelCoordToUVCoord(128,128);
		Vector3 ls = s.clientTransform.localScale;
		
		// i runs 5..10, so the scale factors are 0.5, 0.6, ..., 1.0.
		for(int i = 5;i<11;i++){
			s.clientTransform.localScale = new Vector3(0.1f*i*ls.x, ls.y, ls.z);
			s.Transform();
			yield return new WaitForSeconds(0.002f);
		}
	}
	
	public void initPageSelectors(){
		// Creates seven selectors named p1..p7 at x = -5.2 + 1.2i, so from -4.0 to 3.2. The single
		// digit after "p" is parsed back as the table number when one is tapped.
		for(int i =1;i < 8;i++){
			GameObject go = (GameObject) Instantiate( this.p_sel, new Vector3(-5.2f+1.2f*i,5.3f,12),Quaternion.identity);
			go.transform.Rotate(new Vector3(0,180,0));
			go.name = "p"+i;
			go.transform.parent = GameObject.Find("PageSelectors").transform;
			
				// Each selector is registered under its name so that setActiveTable and
				// animatePageSel can change its sprite.
				controlsSprites.Add("p"+i,spriteMan.AddSprite(go, 7f, 7f, 0,128,128,128, false));
		}
	}
	
	public void initControls(){
		// Creates the history, menu and pause buttons. Their sprites use offsets 0, 128 and 256 in
		// the sprite sheet, and Update recognises each by its name.
		GameObject go = (GameObject) Instantiate( this.btn, new Vector3(-6.6f,5.3f,11.8f),Quaternion.identity);
		go.transform.Rotate(new Vector3(0,180,0));
		go.name = "history";
		go.transform.parent = GameObject.Find("Controls").transform;
		controlsSprites.Add("history",spriteMan.AddSprite(go, 10f, 10f, 0,128,128,128, false));
		
		go = (GameObject) Instantiate( this.btn, new Vector3(6.85f,5.3f,11.8f),Quaternion.identity);
		go.transform.Rotate(new Vector3(0,180,0));
		go.name = "menu";
		go.transform.parent = GameObject.Find("Controls").transform;
		controlsSprites.Add("menu",spriteMan.AddSprite(go, 10f, 10f, 128,128,128,128, false));
		
		go = (GameObject) Instantiate( this.btn, new Vector3(5.1f,5.3f,11.8f),Quaternion.identity);
		go.transform.Rotate(new Vector3(0,180,0));
		go.name = "pause";
		go.transform.parent = GameObject.Find("Controls").transform;
		controlsSprites.Add("pause",spriteMan.AddSprite(go, 10f, 10f, 256,128,128,128, false));
	}
	
	private void parsePrefs(string prefs){
		// Fields 0-5 are read without a length check, so a record must have at least six fields.
		// The later fields are optional and apply only when present.
		string[] sections = prefs.Split(';');
		
		if(sections.Length > 8 && sections[8] != null){
			dieSize = Int32.Parse(sections[8]);
		}
		
		//do some dice reinit here
		dice.resizeDice();
		GameObject.Find("floor").transform.position = new Vector3(0,3.5f + dieSize,0);
		
		int[] gravPower = {10,50,100};
		// Field 5 selects 0, 1 or 2 for gravity strength 10, 50 or 100.
		gravStrength = gravPower[Int32.Parse(sections[5])];
		
		// With tilt gravity off, gravity goes back to straight down at the selected strength; with
		// it on, FixedUpdate sets gravity every step.
		useGravity = Int32.Parse(sections[0]) == 1;
		if(!useGravity){
			gravity = new Vector3(0f, -1f, 0f);
			Physics.gravity = gravStrength * gravity;
		}
		
		useFreeze = Int32.Parse(sections[3]) == 1;
		if(!useFreeze){
			dice.unfreezeAllDice();
		}
		//change theme
		int newTheme = (sections.Length > 10 && sections[10] != null) ? Int32.Parse(sections[10]) : -1;
		// Field 10: 1 selects light and 0 dark, and the theme reloads only when it actually
		// changes.
		if(newTheme == 1 && theme == "_s")
		{
			//change theme to light
			changeTheme(true);
		} else if(newTheme == 0 && theme == "_l"){
			//change theme to dark
			changeTheme(false);
		}
		
		useShake = Int32.Parse(sections[4]) == 1;
		
		useVibration = Int32.Parse(sections[1]) == 1;
		if(sections.Length > 7 && sections[7] != null){
			showFullInfo = Int32.Parse(sections[7]) == 1;
		}
		if(sections.Length > 12 && sections[12] != null){
			rollByDoubleTap = Int32.Parse(sections[12]) == 1;
		}
		
		if(sections.Length > 13 && sections[13] != null){
			highlightSuccesses = Int32.Parse(sections[13]);
		}
		
		if(sections.Length > 6 && sections[6] != null){
			// Field 6 applies only when it parses to a positive number.
			if(Int32.Parse(sections[6]) > 0) {
				tbl.setTableBG(sections[6]);
			}
		}
		useSound = Int32.Parse(sections[2]) == 1;
		if(sections.Length > 11 && sections[11] != null){
			showTotal = Int32.Parse(sections[11]) == 1;
		}
		
		if(sections.Length >14 && sections[14] != null){
			useNarrowScreen = Int32.Parse(sections[14]) == 1;
		}
		if(!p_mode){
			// In landscape the walls take the places that orientScreen gives them.
			wall1.transform.localPosition = new Vector3(useNarrowScreen ? 8.1f : 10f,2f,0);
			wall3.transform.localPosition = new Vector3((useNarrowScreen ? -7.5f : -10f)+20f*(adsHeight)/Screen.height,2f,0);
		} else if(useNarrowScreen){
			// The near wall is raised by the ad height in screen units. For example, h = 1920 and
			// adsHeight = 100 give -15.36 + 30.72 * 100 / 1920 = -13.76, plus 3.536 on a narrow
			// screen.
			wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * (adsHeight) / Screen.height + 3.536f);
			wall3.transform.position = new Vector3(0,2f,12.36f);
		} else {
			wall1.transform.position = new Vector3(0,2f,-15.36f + (30.72f) * (adsHeight) / Screen.height );
			wall3.transform.position = new Vector3(0,2f,-15.36f + (30.72f) );
		}
		
		if(sections.Length > 15 && sections[15] != null){
			showDate = (Int32.Parse(sections[15]) == 1);
		}
		
		// Field 16 runs 1..10 and picks a threshold from 2 down to 0.05. For example, 5 gives 0.5,
		// and higher settings make a smaller shake roll the dice.
		float[] accelSensList = {2f,1.5f,1f,0.7f,0.5f,0.3f,0.2f,0.15f,0.1f,0.05f};
		if(sections.Length > 16 && sections[16] != null){
			accelSens = accelSensList[Int32.Parse(sections[16])-1]; //0.1 - very sensetive	
		}
		// Field 17: 0 landscape, 1 portrait, 2 auto-rotate. The orientation is only forced when it
		// differs from the current layout, and Update then re-lays out the scene when the screen
		// size flips.
		if(sections.Length > 17 && sections[17] != null){
			scrOrient = Int32.Parse(sections[17]); // 0 - landscape 1 - portrait 2 - accel
			Debug.Log("newScrOrient"+scrOrient);
			if(scrOrient == 1 && !p_mode){
				Screen.orientation = ScreenOrientation.Portrait;
				Screen.autorotateToPortrait = true;
			} else if(scrOrient == 0 && p_mode){
				Screen.orientation = ScreenOrientation.Landscape;
				Screen.autorotateToLandscapeLeft = true;
			} else if (scrOrient == 2){
				Screen.orientation = ScreenOrientation.AutoRotation;
			}
		}
	}
	
	
	/// <summary>
	/// Takes title;summ;name;faceType;bg. Only face types 2 and 4 add a die type; the new type is
	/// then shown in white in the gallery and the gallery opens.
	/// </summary>
	public void createCustomDie(string msg){
		//define dice type
		string[] parse = msg.Split(';');
		string diceName = parse[2];
		string title = parse[0];
		string summ = parse[1];
		int faceType = Int32.Parse (parse[3]);
		string bgname = parse[4];
		if(faceType != 2 && faceType != 4) return;
		dice.addNewDiceType(diceName, faceType, title, summ, bgname);
		gallery.galleryDie = diceName + "-white";
		gall.setDiceTypes2();
		gall.setDiceColors(diceName);
		SetMode(MODE_GALLERY);
	}
	
	/// <summary>
	/// Registers a background with both the face loader and the tables from a "name;value" string,
	/// then frees assets that are no longer referenced.
	/// </summary>
	public void addCustomBG(string msg){
		string[] parse = msg.Split(';');
		fl.addCustomBG(parse[0], parse[1]);
		tbl.addNewBG(parse[0], parse[1]);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// After deletion the gallery falls back to the red d6, so it never shows the removed type.
	/// </summary>
	public void deleteCustomDiceType(string diceType){
		dice.deleteDiceType(diceType);
		gallery.galleryDie = "d6-red";
		gall.setDiceTypes2();
		gall.setDiceColors("d6");
		gall.SetGalleryDie("d6-red");
	}
	
	/// <summary>
	/// Switches the theme suffix and reloads the themed GUI textures, including playpause, which is
	/// set to the pause icon.
	/// </summary>
	void changeTheme(bool isLightTheme){
		if(isLightTheme){
			theme = "_l";
		} else {
			theme = "_s";
		}
		plus = Resources.Load("textures/plus"+theme) as Texture;
		minus = Resources.Load("textures/minus"+theme) as Texture;
		dots =  Resources.Load("textures/settings"+theme) as Texture;
		lines = Resources.Load("textures/history"+theme) as Texture;
		playpause = Resources.Load("textures/pause"+theme) as Texture;
		Resources.UnloadUnusedAssets();
	}
	 
	/// <summary>
	/// When Camera2 is on, this turns it off and turns the roll camera on; when Camera2 is off, it
	/// turns Camera2 on without turning the roll camera off.
	/// </summary>
	void changeCamera(){
		GameObject camera1 = GameObject.Find("Camera2");
		if(camera1.camera.enabled){
			rollCamera.camera.enabled = true;
			camera1.camera.enabled = false;
		} else {
			camera1.camera.enabled = true;
		}
	}
	
	/// <summary>
	/// After the re-layout, the gallery is activated and deactivated at once.
	/// </summary>
	private void setScreenOrientation(bool rotateToPortrait){
		orientScreen(rotateToPortrait);
		gall.activateGallery();
		gall.deactivateGallery();
	}

	// Update is called once per frame
	void Update(){
		
		// The orientation is checked every frame from the screen size, so a rotation re-lays out
		// the scene on the next frame.
		if(Screen.height < Screen.width && p_mode){
			setScreenOrientation(false);
		} else if(Screen.height > Screen.width && !p_mode){
			setScreenOrientation(true);
		}
		
		if(Input.GetKeyDown(KeyCode.F10)){
			if(!waiting) dice.makeBlindDraw(table);
			dice.randomRoll(table);
			
			if(!waiting) StartCoroutine("Results");
			return;
		}
		if(Input.GetKeyDown(KeyCode.F11)){

			dice.randomRoll(table);
			if(!waiting) StartCoroutine("Results");
		}
		if(Input.GetKeyDown(KeyCode.F7)){
			dice.deleteDiceType("cust");
			gallery.galleryDie = "d6-red";
			gall.setDiceTypes2();
			gall.setDiceColors("d6");
			gall.SetGalleryDie("d6-red");
		}
		if(Input.GetKeyDown(KeyCode.F2)){
			changeTheme(theme == "_s");
		}
		if(Input.GetKeyDown(KeyCode.F5)){
			string table2File = "tbl1";
			dice.removeDiceOnTable(table);
			dice.setDiceOnTable(table, tables.savedTables[table2File][0]);
			tbl.setTableBG(tables.savedTables[table2File][1]);
		}
		if(Input.GetKeyDown(KeyCode.F3)){
			string table2File = "tbl1";
			if(!tables.savedTables.ContainsKey(table2File)){
				tables.savedTables.Add(table2File,new [] {dice.getDiceOnTable(table), tables.tableList[table].textureName});
			} else {
				tables.savedTables[table2File] = new [] { dice.getDiceOnTable(table), tables.tableList[table].textureName};
			}
		}
	
		if(Input.GetKeyDown(KeyCode.F12)){
			if(Time.timeScale > 0){
				ts = Time.timeScale;
			    Time.timeScale = 0;	
			} else {
				Time.timeScale = ts;	
			}
			
		}
		if(Input.GetKeyDown(KeyCode.F6) && mode == MODE_ROLL){
		  //do some menus
		  if(!menuPanel.active) {
			  ts= Time.timeScale;
			  Time.timeScale = 0;
		  } else {
			  Time.timeScale = ts;
		  }
		  menuPanel.SetActiveRecursively(!menuPanel.active);
		}
		
		if(Input.GetKeyDown(KeyCode.F12)){
			rollCamera.transform.position = new Vector3(0f, 30f, 0f);
		}
		// Touch handling runs only while shtorka3.pos is below 2, except in remove mode, where
		// dice can be removed whatever the panel position.
		if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)){
			if(shtorka3.pos < 2 || mode == MODE_REMOVE){
			//roll mode  
			switch(mode){
				case MODE_ROLL:
				// On touch-down, a tapped button, table selector or die is handled or remembered,
				// and the start position and time are kept for the swipe, drag and long-press
				// checks.
				if(Input.GetMouseButtonDown(0)){
					hit = onPoint();
					if(hit.transform != null && hit.transform.tag == "button"){
						switch(hit.transform.name){
						case "menu":
							jo.Call("openMenu");
							break;
						case "history":
							jo.Call("openHistory", string.Join(";", history.ToArray()));
							break;
						case "pause":
							if(!paused){
								ts = Time.timeScale;
								Time.timeScale = 0f;
								playpause = Resources.Load("textures/play"+theme) as Texture;
								paused = true;
							} else {
								Time.timeScale = ts;
								playpause = Resources.Load("textures/pause"+theme) as Texture;
								paused = false;
							}
							break;
						}
						
					}
					if(hit.transform != null && hit.transform.tag == "pageSelector"){
						// Selector names are "p" plus one digit, so the character at index 1 gives
						// the table number.
						setActiveTable(int.Parse(hit.transform.name.Substring(1,1)));
					}
					if (hit.transform!=null && hit.rigidbody && hit.transform.tag == "die"){
						selname = hit.transform.name;
					}
					touchStartPos = Input.mousePosition;
					touchStartTime = Time.time;
					return;
				}
				if(Input.GetMouseButtonUp(0)){
					// On release: a held die is kicked, or has its freeze toggled. Otherwise a
					// horizontal swipe changes the table, and a tap on empty space counts toward a
					// roll.
					Vector2 swipe = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - touchStartPos;
					float tapTime = Time.time - touchStartTime;
					if(selname!=null && !useFreeze){
						GameObject go = GameObject.Find(selname);
						Die d = (Die)go.GetComponent(typeof(Die));
						if(!d.isFrozen){
							// Only a near-still release (squared travel at most 7, under about 2.6
							// pixels) kicks the die upward; a longer release only rescores.
							if(swipe.sqrMagnitude <= 7f ){
								d.kickDie(new Vector3(0, 30,0));
							}
							if(!waiting) StartCoroutine("Results");
							selname = null;
							return;
						}
					}
					if(selname!=null && useFreeze && !dice.isRolling(selname)){
						dice.toggleDieFreeze(selname);
						selname = null;
						return;
					} else {
						// A swipe counts when it crosses at least 20% of the width and drifts at
						// most 10% of the height. For example, on 1080x1920, dx=-300 and dy=50
						// give 0.28 and 0.026.
						if( (Mathf.Abs(swipe.x/w) >= 0.2f) && (Mathf.Abs(swipe.y/h) <= 0.1f)){
							if(Mathf.Sign(swipe.x) < 0){
								// A left swipe goes to the next table and a right swipe to the
								// previous one, wrapping 7 to 1 and 1 to 7.
								setActiveTable((table %7)+1);
							} else {
								setActiveTable((table > 1) ? table-1 : 7);
							}
							return;
						}
						hit = onPoint();
						
						if(hit.rigidbody == null){
							if(rollByDoubleTap){
								// The first tap only records its time; a tap 0.5 s or more after
								// the last one starts a new pair.
								if (!tapped || Time.time - tapTm >= 0.5f) {
									tapTm = Time.time;
									tapped = true;
									return;
								}
							}
							if(	!rollByDoubleTap || (tapped && Time.time - tapTm < 0.5f)){
								Vector3 p = Camera.main.ScreenToViewportPoint (new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
								// Rolls only for taps away from the top and bottom 10% of the
								// view, where the controls sit.
								if(p.x >= 0 && p.x <= 1 && p.y >= 0.1f && p.y <= 0.9f){
									tapped = false;
									if(!waiting) dice.makeBlindDraw(table);
									dice.randomRoll(table);
									if(!waiting) StartCoroutine("Results");
									return;
								}
							}
						}
						selname = null;
					}
				}
				if(selname != null){
					// A die held and moved more than about 7 pixels (squared 50) follows the
					// finger at the roll camera's height.
					if((new Vector2(Input.mousePosition.x, Input.mousePosition.y) - touchStartPos).sqrMagnitude > 50){
						GameObject go = GameObject.Find(selname);
						Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y, rollCamera.transform.localPosition.y));
						go.transform.localPosition = v;
						return;
					}
				}
				// A die held still for over a second has its freeze toggled, when freeze by long
				// tap is on.
				if(selname!=null &&useFreezeByLongTap && Time.time - touchStartTime > 1f){
					dice.toggleDieFreeze(selname);
					selname = null;
				    return;
				}
			break;
				case MODE_GALLERY://ROLL GALLERY
				
				// Tapping the gallery die adds guitext3.diceNum dice, stopping at MAX_DICE_NUMBER,
				// and returns to roll mode.
				if(Input.GetMouseButtonDown (0)){
					hit = onGalleryPoint();
					if (hit.transform!=null){
						if(hit.rigidbody && hit.transform.name == "galleryDie"){
							for(int i =0;i< guitext3.diceNum;i++){
								if(dice.countdType(string.Empty) < MAX_DICE_NUMBER) {
									dice.addDie(gallery.galleryDie);
								}
							}
							touchStartPos = Input.mousePosition;
							SetMode(MODE_ROLL);
						}
						else if(hit.transform.tag == "customType"){
							touchStartTime = Time.time;
							return;
						}
					}
				}
				
				
				if(Input.GetMouseButton (0) && shtorka3.pos < 2 ){
					// Holding a custom type in the top 15% of the view for over a second asks the
					// Java side to delete it. The timer is then reset so the request is not
					// repeated on every frame.
					if(Camera.main.ScreenToViewportPoint (new Vector3(Input.mousePosition.x,Input.mousePosition.y,0)).y > 0.85f){
						dt = Time.time - touchStartTime;
						hit = onGalleryPoint();
						if(hit.transform != null && dt > 1f 
							&& (hit.transform.tag == "customType")){
							touchStartTime = Time.time;
							jo.Call("deleteCustomDice", hit.transform.name);
						}
					}
				}
			break;
				
			case MODE_REMOVE:
				// Any frame with the finger on a die removes it.
				hit = onPoint();
				if (hit.transform!=null 
				&& hit.rigidbody && hit.transform.tag == "die"){
					dice.removeDie(hit.transform.name);
					return;
				}
			break;
			}
			}
		}
	}
	 
	/// <summary>
	/// Casts from the roll camera through the first touch, or through the mouse when there is none.
	/// The floor and two walls are switched off for the cast so the ray can reach the dice, then
	/// switched back on.
	/// </summary>
	private RaycastHit onPoint(){
		floor.active = false;
		wall3.active = false;
		wall1.active = false;
		
		Vector3 fingerPos;
		if(Input.touchCount > 0){
			fingerPos = Input.touches[0].position;
		} else {
			fingerPos = Input.mousePosition;
		}
		RaycastHit _hit = new RaycastHit();
		Physics.Raycast (rollCamera.camera.ScreenPointToRay(fingerPos), out _hit);
		floor.active = true;
        wall3.active = true;
        wall1.active = true;
		return _hit;
	}

	public void loadBG(string bgName){
		tbl.setTableBG(bgName);
	}
	private RaycastHit onGalleryPoint(){
		Vector3 fingerPos;
		    
			fingerPos = Input.mousePosition;
		RaycastHit _hit = new RaycastHit();
		Physics.Raycast (gallCamera.camera.ScreenPointToRay(fingerPos), out _hit);
		return _hit;
	}
	
	/// <summary>
	/// Reads the accelerometer every physics step, both for tilt gravity and for shake detection.
	/// </summary>
	void FixedUpdate(){
		dir = Input.acceleration;
		if(useGravity){
			// Device axes are remapped (-y, z, x) into world gravity; a zero reading keeps the
			// previous direction.
			if (dir.sqrMagnitude>0) gravity.Set(-dir.y, dir.z, dir.x);    
			Physics.gravity = gravStrength * gravity;
		}
		if (useShake && mode == MODE_ROLL) {
			diff = dir - pacc;
			pacc = dir;
			
			F.Set(-diff.y,diff.z, diff.x);
			// For example, with accelSens 0.5, a change of (0.6, 0.5, 0) gives 0.36 + 0.25 = 0.61
			// and rolls the dice.
			if (F.sqrMagnitude > accelSens) {
				//random roll
				if(!waiting) dice.makeBlindDraw(table);
				// The throw follows the shake direction, scaled by 50, with a small random
				// vertical part.
				dice.randomRoll(table, 50f * new Vector3(-diff.y,-0.2f * (UnityEngine.Random.value+ diff.z), diff.x));
				if(!waiting) StartCoroutine("Results");
			}
		}
	}
	
	/// <summary>
	/// Holds waiting true from 0.2 s after the start until the dice on the active table stop
	/// rolling, polled every 0.2 s.
	/// </summary>
	IEnumerator Wait(){
		waiting = true;
		yield return new WaitForSeconds(0.2f);
		while(dice.isRolling(table)){
			yield return new WaitForSeconds(0.2f);
		}
		waiting = false;
	}
	
	/// <summary>
	/// Kicks one die and waits for the table to settle, repeating while the die's value is
	/// negative, so it ends with a usable face.
	/// </summary>
	IEnumerator Reroll(RollingDie rDie){
		do {
			rDie.die.kickDie();
			yield return new WaitForSeconds(0.2f);
			while(dice.isRolling(table)){
				yield return new WaitForSeconds(0.1f);
			}
		} while(rDie.die.getVal < 0);
	}
	
	/// <summary>
	/// Scores a roll: it waits for the dice to settle, then builds one line per dice group on the
	/// active table from its fields in Dice.dGroups, adds up the total, updates the display and
	/// appends to history.
	/// </summary>
	IEnumerator Results(){
		guitext.total = string.Empty;
		guitext2.roll_info = string.Empty;
		
		// If a Wait is already running, it is not started again, so only one coroutine owns the
		// waiting flag; this one waits until that Wait ends.
		if(!waiting){
			// Waits here until that Wait ends.
			yield return StartCoroutine("Wait");
		} else {
			while(waiting) yield return true;
		}
		string rollDetails = string.Empty;
		int total = 0;
		// Each group is a ';'-separated record. The code uses field 0 as the label key, 2 as the
		// modifier, 3 and 4 as explode flags, 5 and 6 as drop-lowest and keep-highest counts, 7 as
		// the target threshold and 8 as the reroll-lowest flag.
		for(int i =0;i<Dice.dGroups.Count;i++){
			string[] dGroup = (Dice.dGroups[i] as string).Split(';');
			int grSumm = 0;
			string gMod = string.Empty;
			int n = 0;
			List<string> s = new List<string>();
			List<int> v = new List<int>();
			int nn = 0;
				
			// Iterates over a copy of the dice list, since the reroll coroutines yield in the
			// middle of the loop.
			foreach(KeyValuePair<string, RollingDie> rDie in Dice.diceList.ToList()){
				if(rDie.Value.grp == i && rDie.Value.tableNum == table
					&& !rDie.Value.sleeping){
					int dv = rDie.Value.die.getVal;
					// A die without a face value is kicked until it gets one, if reshake is on and
					// the die is not marked sleep; otherwise it is skipped.
					if( dv < 0 && useReshake && !rDie.Value.sleep){
						yield return StartCoroutine(Reroll(rDie.Value));
						dv = rDie.Value.die.getVal;
					}
					if(dv > -1){
						// dv is 1-based: face dv gives label dArray[type][dv-1] and value
						// dValues[type][dv-1].
						s.Add( Dice.dArray[rDie.Value.type][ dv-1 ]);
						v.Add ( Dice.dValues[rDie.Value.type][ dv-1 ]);
						n++;
						
						//salesman reroll here
						if(bool.Parse(dGroup[8]) && Dice.dValues[rDie.Value.type][dv-1] == Mathf.Min(Dice.dValues[rDie.Value.type])){
							//random re-roll, then we have to add values from old_index -> new_index
							s[s.Count-1] += "R";
							// Field 8: a die showing its type's lowest value is rerolled once, and
							// the new value replaces the old. "R" and the new value are added to
							// its label.
							yield return StartCoroutine(Reroll(rDie.Value));
							dv = rDie.Value.die.getVal;
							v[v.Count-1] = Dice.dValues[rDie.Value.type][dv-1];

							s[s.Count-1] += ","+ Dice.dValues[rDie.Value.type][dv-1];
						}
						//explvalue here
						if( bool.Parse(dGroup[3]) ){
							// Field 3: while the die shows its type's highest value it is rerolled
							// and each new value is added. For example, a d6 rolling 6 then 4
							// counts 10 and reads "6#,4".
							while(Dice.dValues[rDie.Value.type][dv-1] == Mathf.Max(Dice.dValues[rDie.Value.type])){
							//random re-roll, then we have to add values from old_index -> new_index
								s[s.Count-1] += "#";
								
								yield return StartCoroutine(Reroll(rDie.Value));
								dv = rDie.Value.die.getVal;
								
								v[v.Count-1] += Dice.dValues[rDie.Value.type][dv-1];
								
								s[s.Count-1] += ","+ Dice.dValues[rDie.Value.type][dv-1];
							}
						}
						
						//explcnstvalue here
						if( bool.Parse(dGroup[4]) ){
							while(Dice.dValues[rDie.Value.type][dv-1] == Mathf.Max(Dice.dValues[rDie.Value.type])){
							//random re-roll, then we have to add values from old_index -> new_index
								s[s.Count-1] += "*";
								
								yield return StartCoroutine(Reroll(rDie.Value));
								dv = rDie.Value.die.getVal;
								// Field 4 works the same way but each extra roll counts one less,
								// so 6 then 4 counts 6+3=9.
								v[v.Count-1] += Dice.dValues[rDie.Value.type][dv-1] - 1;
								
								s[s.Count-1] += ","+ Dice.dValues[rDie.Value.type][dv-1] + "-1";
							}
						}
						
						//highlight some influent dice
						if(highlightSuccesses > 0){
							// For example, with d6 values 1-6 and a setting of 2, dice showing 5
							// or 6 are highlighted.
							if(Dice.dValues[rDie.Value.type].OrderByDescending(z => z).Take(highlightSuccesses).Contains(Dice.dValues[rDie.Value.type][dv-1])){
								rDie.Value.die.showSuccesses();
							}
						}
						//if(dieSubstitue map > dValue) this die substitued
						if(dGroup[7] != string.Empty && Dice.dValues[rDie.Value.type][dv-1] > Int32.Parse(dGroup[7])){
							//subst dice count
							nn++;
							// Field 7: a die whose value is above the threshold counts as one
							// success and is marked "$".
							s[s.Count-1] += "$";
						}
					}
				}
			}
			
			// Groups with no scored die add nothing to the details or the total.
			if(n == 0) continue;
			if(dGroup[6] != string.Empty){
				gMod += "H"+Int32.Parse(dGroup[6]);
				int dn = 0;
				for(int j = 0;j < v.Count;j++){
					// Keep-highest: a value outside the lowest count-H values and within the
					// highest H is bracketed and kept; all others are set to 0. For example,
					// v=[3,5,2] with H=2 keeps 3 and 5 and zeroes 2, for a sum of 8. Matching is
					// by value, so equal values fall the same way.
					if(!v.OrderBy(z => z).Take(v.Count - Int32.Parse(dGroup[6])).Contains(v[j])){
						if(v.OrderByDescending(z => z).Take(Int32.Parse(dGroup[6])).Contains(v[j])){
							s[j] = "(" + s[j] + ")";
							dn++;
						    continue;
						}
					}
					v[j] = 0;
				}
			}
			
			if(dGroup[5] != string.Empty){
				gMod += "L"+Int32.Parse(dGroup[5]);
				int dn = 0;
				for(int j = 0;j < v.Count;j++){
					// Drop-lowest: a value among the lowest L but not among the highest count-L is
					// bracketed and zeroed. For example, v=[3,5,2] with L=1 drops 2.
					if(v.OrderBy(z => z).Take(Int32.Parse(dGroup[5])).Contains(v[j])){
						if(!v.OrderByDescending(z => z).Take(v.Count - Int32.Parse(dGroup[5])).Contains(v[j])){
							s[j] = "(" + s[j] + ")";
							v[j] = 0;
							dn++;
						}
					}
				    
				}
				// A second pass covers ties that the first pass misses. For example, v=[2,2,5]
				// with L=1 drops nothing in the first pass; here the first 2 becomes 0, after
				// which the other 2 is no longer among the lowest one, so only one die is dropped.
				if(dn < Int32.Parse(dGroup[5])){
					for(int j = 0;j < v.Count;j++){
						if(v.OrderBy(z => z).Take(Int32.Parse(dGroup[5])).Contains(v[j])){
							if(v.OrderByDescending(z => z).Take(v.Count - Int32.Parse(dGroup[5])).Contains(v[j])){
							s[j] = "(" + s[j] + ")";
							v[j] = 0;
							dn++;
						    }
						}
					}
				}
			}
			
			//calc
			string res = n + Dice2.dList[dGroup[0]][4] + gMod+" ["+string.Join(",", s.ToArray())+"]";
			// The line reads count, label, drop marks, then the dice in brackets, for example
			// "3d6H2 [(3),(5),2]".
			grSumm = v.Sum();
			// A target-count group counts its successes instead of adding its dice.
			if(dGroup[7] != string.Empty){
				// Successes replace the sum only after the drops above, so dropped dice still
				// count toward successes.
				grSumm = nn;
			}
			// A non-zero modifier is added to the group's sum and written after the brackets as
			// stored.
			if(Int32.Parse(dGroup[2]) != 0){
				//mod for results, run before drops
				grSumm += Int32.Parse(dGroup[2]);
				res += dGroup[2];
			}
			
			total += grSumm;
			rollDetails += res+"="+grSumm+"\n";
		}
		// Dice are woken only after scoring.
		Dice.unsleepAllDice(table);
		//unsleep dice, because when we call it before rolling, recalling the same dice will not affect them
		
		if(showTotal){
			guitext.total = total.ToString();
		} else {
			guitext.total = string.Empty;
		}
		if(showFullInfo){
			guitext2.roll_info = rollDetails;
		} else {
			guitext2.roll_info = string.Empty;
		}
		//save history
		if(history.Count > 99){
			// Removing the oldest entry before the add keeps at most 100 entries.
			history.RemoveAt(0);
		}
		// Only rolls that produced group lines are recorded; the date is included only when
		// showDate is on.
		if(rollDetails.Length > 3){
			history.Add(rollDetails+"##"+total+"##"+((showDate) ? System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") : System.DateTime.Now.ToString("hh:mm:ss tt")));
		}
	}
	
	public void onResumeBtnPressed(){
		menuPanel.SetActiveRecursively(false);
		// ts stays 0 until a pause stores a time scale, and this check keeps that 0 from stopping
		// time.
		if(ts > 0) Time.timeScale = ts;
	}
	
	public void onExitBtnPressed(){
		Application.Quit();
	}
	
	public void onStatBtnPressed(){
		menuPanel.SetActiveRecursively(false);
		if(ts > 0) Time.timeScale = ts;
		jo.Call("openHistory", string.Join(";", history.ToArray()));
	}
	
	private void onStatBtnPressed(string msg){
		jo.Call("openHistory", string.Join(";", history.ToArray()));
	}
	
	public void onMenuBtnPressed(){
		menuPanel.SetActiveRecursively(false);
		if(ts > 0) Time.timeScale = ts;
		jo.Call("openMenu");
	}
}
