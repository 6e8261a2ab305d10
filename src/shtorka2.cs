/*
 * Draws the control overlays on top of shtorka3's sliding panel and keeps the roll options in
 * static fields. Update copies the panel position from shtorka3 and turns it into the layout
 * offset top. In gallery mode, OnGUI shows the dice count, the option toggles and the counters. In
 * roll mode, it shows the total and the mode buttons and, with the panel fully open, the
 * saved-table list with save, load and delete. Each branch draws between BeginGUI and EndGUI.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class shtorka2 : MonoBehaviour
{
	/// <summary>
	/// Static, so other code can read the chosen options without a reference to this component;
	/// setMeOnly clears four of these flags at once.
	/// </summary>
	public static bool toggleBoolExpl = false;
	public static bool toggleBoolPenetr = false;
	public static bool toggleBoolDropLowest = false;
	public static bool toggleBoolTargetCount = false;
	public static bool toggleBoolTakeHighest = false; 
	public static bool toggleBoolRerollOnes = false;
	
	
	public static int BlindDraw = 0;
	public static int TargetCount = 0;
	public static int DropLowest = 0;
	public static int TakeHighest = 0;
	public static int bonusMod = 0;


	int MyBoxLeft, h, w, height, prevMode;


	public GUISkin blankSkin; 
	GUIStyle gs1;
	public Dice dice;
	public demo dm;


	private static float WIDTH = 1060;
	private static float HEIGHT = 480;
	
	private static List<Matrix4x4> stack = new List<Matrix4x4>();
	
	/// <summary>
	/// Pushes the current matrix and multiplies in a uniform scale that fits the 1060 × 480 canvas
	/// on screen. Screens narrower than its ratio of about 2.21 scale by width; others scale by
	/// height. Example: 1920 × 1080 has ratio 1.78, so factor = 1920 / 1060 ≈ 1.81, and the canvas
	/// ends about 869 pixels tall.
	/// </summary>
	public static void BeginGUI() 
	{
		stack.Add(GUI.matrix);
		Matrix4x4 matrix = new Matrix4x4();
		float ws = Screen.width;
		float hs = Screen.height;
		float ss = ws/hs;
		float factor = 1;
		Vector3 s = Vector3.zero;
		if (ss<WIDTH/HEIGHT) 
		{
			factor = Screen.width/WIDTH;
		} 
		else 
		{
			factor = Screen.height/HEIGHT;
		}

		matrix.SetTRS (s, Quaternion.identity, Vector3.one * factor);
		GUI.matrix *= matrix;	
	}
	
	/// <summary>
	/// Restores the matrix saved by the latest BeginGUI. It must follow a BeginGUI in the same
	/// OnGUI pass, since the stack must not be empty.
	/// </summary>
	public static void EndGUI() 
	{
		GUI.matrix = stack[stack.Count-1];
		stack.RemoveAt(stack.Count-1);
	}




	public Texture up, down, plus2, minus2;
	TouchScreenKeyboard kb;
	private int iWIDTH = 960;
	private int iHEIGHT = 480;
	private Vector2 scrollPosition = Vector2.zero;
	private int top;
	private int boxPos;
	private string textAreaString = "enter table name";
	private bool kbdone;

void Start () 
{
	h = Screen.height;
	w = Screen.width;
	// Screen height in layout units for a 960-unit-wide layout, using integer division: 1920 ×
	// 1080 pixels gives 960 × 1080 / 1920 = 540.
	height = iWIDTH * Screen.height / Screen.width;

	kb = new TouchScreenKeyboard (textAreaString, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
	kb.active = false;
}


void Update() 
{
	MyBoxLeft = shtorka3.MyBoxLeft;
	boxPos = shtorka3.boxPos;

	// Converts the panel's pixel distance from the bottom into layout units measured from the top.
	// Example: a 1920 × 1080 screen with boxPos 135 gives (1080 − 135) × 960 / 1920 = 472 after
	// integer division. Gallery mode replaces this value in OnGUI.
	top = (Screen.height - boxPos) * iWIDTH / Screen.width;

	// kbdone keeps a finished keyboard from overwriting the name again on later frames; it is set
	// only when the name field opens the keyboard.
	if (kb.done && kbdone) {
		textAreaString = kb.text;
		kb.active = false;
		kbdone = false;
	}
}


/// <summary>
/// Clears the target-count, reroll, penetrating and exploding flags and returns true. A caller that
/// assigns the result back to its own flag ends up as the only one of them set.
/// </summary>
private bool setMeOnly () { toggleBoolTargetCount = false; toggleBoolRerollOnes = false; toggleBoolPenetr = false; toggleBoolExpl = false; return true; }


void OnGUI() 
{
	if ((((demo.mode == demo.MODE_GALLERY || demo.mode == demo.MODE_DICE_SHTORKA) && demo.showSliderPanelGall) || ((demo.mode == demo.MODE_ROLL || demo.mode == demo.MODE_ROLL_SHTORKA) && demo.showSliderPanelRoll))) 
	{
		if(demo.mode==demo.MODE_GALLERY)
		{
			BeginGUI();
			GUI.depth = 0;
			GUI.skin = blankSkin;	

			if(demo.theme=="_s")
			{
				// The single & evaluates GUI.Button even when the limit is reached, so the button
				// is still drawn and only the increment is blocked. dice.countdType(string.Empty)
				// plus diceNum must stay below demo.MAX_DICE_NUMBER.
				if ((dice.countdType(string.Empty) + guitext3.diceNum) < demo.MAX_DICE_NUMBER & GUI.Button (new Rect (380, 0.88f*height-0.9f*demo.adsHeight, 56, 56), plus2, new GUIStyle()))
				{
			 		guitext3.diceNum++;
		 		}
				// Four copies in customStyles[2] at one-pixel offsets, then one in customStyles[0]
				// drawn last so it sits on top, giving a bordered number.
				GUI.Label(new Rect(175, height-20-0.9f*demo.adsHeight, 100, 56), "" + guitext3.diceNum, blankSkin.customStyles[2]);
				GUI.Label(new Rect(176, height-20-0.9f*demo.adsHeight, 100, 56), "" + guitext3.diceNum, blankSkin.customStyles[2]);
				GUI.Label(new Rect(175, height-18-0.9f*demo.adsHeight, 100, 56), "" + guitext3.diceNum, blankSkin.customStyles[2]);
				GUI.Label(new Rect(175, height-22-0.9f*demo.adsHeight, 100, 56), "" + guitext3.diceNum, blankSkin.customStyles[2]);
				GUI.Label(new Rect(174, height-20-0.9f*demo.adsHeight, 100, 56), "" + guitext3.diceNum, blankSkin.customStyles[0]);

				// Again & keeps the button drawn; diceNum never drops below 1 through this button.
				if ((guitext3.diceNum > 1) & GUI.Button (new Rect (20, 0.88f*height-0.9f*demo.adsHeight, 56, 56), minus2, new GUIStyle())) 
				{
					guitext3.diceNum--;
				}
			}
			else
			{
				GUI.Label(new Rect(160, 0.85f*height-0.9f*demo.adsHeight, 150, 90), "" + guitext3.diceNum, blankSkin.customStyles[1]);

				if ((dice.countdType(string.Empty) + guitext3.diceNum) < demo.MAX_DICE_NUMBER & GUI.Button (new Rect (380, 0.88f*height-0.9f*demo.adsHeight, 60, 60), up, new GUIStyle())) {
					guitext3.diceNum++;
				}
				if ((guitext3.diceNum > 1) & GUI.Button (new Rect (20, 0.88f*height-0.9f*demo.adsHeight, 60, 60), down, new GUIStyle())) 
				{
					guitext3.diceNum--;
				}
			}

			// Gallery layout is anchored to the canvas height instead of the panel position: with
			// height 540 and adsHeight 0, top = 70.
			top = height-470-demo.adsHeight/3;

			// The toggle result is assigned first. When it is on, setMeOnly clears the other
			// option flags and returns true, so clicking one of these three switches the others
			// off.
			if (toggleBoolExpl = GUI.Toggle(new Rect(520, 230+top, 200, 40), toggleBoolExpl, "Exploding")) { toggleBoolExpl = setMeOnly(); }
			if (toggleBoolPenetr = GUI.Toggle(new Rect(520, 265+top, 200, 40), toggleBoolPenetr, "Penetrating")) { toggleBoolPenetr = setMeOnly(); }
			if (toggleBoolRerollOnes = GUI.Toggle(new Rect(520, 300+top, 200, 40), toggleBoolRerollOnes, "Reroll ones")) { toggleBoolRerollOnes = setMeOnly(); }

			//drop lowest
			GUI.Label (new Rect (548, 160+top, 200, 40), "Drop lowest");
			if (GUI.Button(new Rect(820, 150+top, 35, 35), plus2, new GUIStyle())) 
			{
				DropLowest++;
			}
			GUI.Label(new Rect(780, 150+top, 60, 48), ""+DropLowest, "textfield");
			// GUI.Button comes first in the &&, so the button is drawn even at zero and only the
			// decrement is skipped.
			if (GUI.Button (new Rect(720, 150+top, 35, 35), minus2, new GUIStyle()) && DropLowest > 0) 
			{
				DropLowest--;
			}

			//take highest
			GUI.Label (new Rect (548, 195+top, 200, 40), "Keep highest");
			if (GUI.Button(new Rect(820, 185+top, 35, 35), plus2, new GUIStyle())) 
			{
				TakeHighest++;
			}
			GUI.Label(new Rect(780, 185+top, 60, 48), ""+TakeHighest, "textfield");
			if (GUI.Button (new Rect(720, 185+top, 35, 35), minus2, new GUIStyle()) && TakeHighest > 0) 
			{
				TakeHighest--;
			}

			//target count
			GUI.Label (new Rect (548, 335+top, 150, 60), "Target Count");
			if (GUI.Button(new Rect(820, 325+top, 35, 35), plus2, new GUIStyle())) 
			{
				TargetCount++;
			}
			GUI.Label(new Rect(780, 325+top, 60, 48), ""+TargetCount, "textfield");
			if (GUI.Button (new Rect(720, 325+top, 35, 35), minus2, new GUIStyle()) && TargetCount > 0) 
			{
				TargetCount--;
			}

			//blind draw
			GUI.Label (new Rect (548, 370+top, 150, 60), "Blind Draw");
			if (GUI.Button(new Rect(820, 360+top, 35, 35), plus2, new GUIStyle())) 
			{
				BlindDraw++;
			}
			GUI.Label(new Rect(780, 360+top, 60, 48), ""+BlindDraw, "textfield");
			if (GUI.Button (new Rect(720, 360+top, 35, 35), minus2, new GUIStyle()) && BlindDraw > 0) 
			{
				BlindDraw--;
			}


			//diceBonus
			GUI.Label (new Rect (548, 400+top, 90, 60), "Bonus");
			if (GUI.Button(new Rect(820, 395+top, 35, 35), plus2, new GUIStyle())) 
			{
				bonusMod++;
			}
			// Mathf.Sign returns 1 for zero, so zero and above get a plus: 3 shows "+3", 0 shows
			// "+0", and -2 shows "-2".
			GUI.Label(new Rect(762, 395+top, 60, 48), Mathf.Sign(bonusMod)>0 ? "+"+bonusMod : ""+bonusMod, "textfield");
			if (GUI.Button (new Rect(720, 395+top, 35, 35), minus2, new GUIStyle()))
			{
				bonusMod--;
			}
			EndGUI();
		}

		if (demo.showSliderPanelRoll && demo.mode == demo.MODE_ROLL && boxPos > 0) 
		{
			BeginGUI();
			GUI.depth = 0;
			GUI.skin = blankSkin;


			if(demo.theme=="_s")
			{
				// The button is drawn first; while demo.paused is set, a click on it is ignored,
				// whereas the minus button switches modes regardless.
				if ((GUI.Button (new Rect (860, -15+top, 70, 70), plus2, new GUIStyle())) && !demo.paused) 
				{
					dm.SetMode (demo.MODE_GALLERY);
				}

				GUI.Label (new Rect (401, 35+top, 150, 90), "" + guitext.total, blankSkin.customStyles[2]);// text behind 1
				GUI.Label (new Rect (399, 35+top, 150, 90), "" + guitext.total, blankSkin.customStyles[2]);// 2
				GUI.Label (new Rect (399, 36+top, 150, 90), "" + guitext.total, blankSkin.customStyles[2]);// 3
				GUI.Label (new Rect (399, 34+top, 150, 90), "" + guitext.total, blankSkin.customStyles[2]);// 4

				GUI.Label (new Rect (400, 35+top, 150, 90), "" + guitext.total, blankSkin.customStyles[0]);

				if (GUI.Button (new Rect (20, -15+top, 70, 70), minus2, new GUIStyle())) 
				{
					dm.SetMode (demo.MODE_REMOVE);
				}
			}
			else
			{

				GUI.Label (new Rect (400, -20+top, 150, 90), "" + guitext.total, blankSkin.customStyles[3]);

				if ((GUI.Button (new Rect (860, -15+top, 70, 70), up, new GUIStyle())) && !demo.paused) 
				{
					dm.SetMode (demo.MODE_GALLERY);
				}
				if (GUI.Button (new Rect (20, -15+top, 70, 70), down, new GUIStyle())) 
				{
					dm.SetMode (demo.MODE_REMOVE);
				}

			}
			
			if (shtorka3.pos > 1) 
			{
				GUILayout.BeginArea (new Rect (50, 220+top, 250, 0.5f * height));
				
				// Each saved name becomes a button whose control name is its key, so FocusControl
				// can mark the chosen one; clicking copies the key into textAreaString.
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(250), GUILayout.Height(height/3));
				foreach (var wnd in tables.savedTables) 
				{
					GUI.SetNextControlName(wnd.Key);				
					if (GUILayout.Button(wnd.Key, "textfield")) 
					{
						textAreaString = wnd.Key;
						GUI.FocusControl(wnd.Key);
					}
				}
				GUILayout.EndScrollView(); 
				GUILayout.EndArea();



				// With no focused control, such as after a click on empty space, the selection
				// falls back to the placeholder. Focus on a list button or the name field keeps
				// it.
				if ((GUI.GetNameOfFocusedControl() == string.Empty)) 
				{
					textAreaString = "enter table name";
				}

				GUI.Label (new Rect (60, 120+top, 200, 60), "table name:");

				GUI.SetNextControlName("textareastring");
				// Opens the system keyboard prefilled with the current name; the finished text
				// arrives in Update through kb and kbdone. Focusing the field keeps the check
				// above from clearing the name meanwhile.
				if (GUI.Button (new Rect (60, 160+top, 300, 60), textAreaString, "textfield")) 
				{
					kb.active = false;	
					kb = TouchScreenKeyboard.Open (textAreaString);
					GUI.FocusControl("textareastring");
					kbdone = true;
				}


				if (GUI.Button (new Rect (540, 150+top, 100, 60), "Save \nTable")) 
				{

					if (!tables.savedTables.ContainsKey(textAreaString)) {
						tables.savedTables.Add(textAreaString, new string[]{dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName});
					} else {
						tables.savedTables[textAreaString] = new string[]{dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName};
					}
				}
				// Only an existing name loads: the table's dice are removed, the saved dice string
				// is placed, and the saved texture key is passed to dm.loadBG.
				if (GUI.Button (new Rect (540, 220+top, 100, 60), "Load \nTable") && tables.savedTables.ContainsKey(textAreaString)) 
				{
					dice.removeDiceOnTable(demo.table);
					dice.setDiceOnTable(demo.table, tables.savedTables[textAreaString][0]);
					dm.loadBG(tables.savedTables[textAreaString][1]);
					
				}

				// Removing an absent name does nothing. The selection then moves to the first key
				// in the dictionary's enumeration and focuses its list button, or returns to the
				// placeholder when none remain.
				if (GUI.Button (new Rect (540, 290+top, 100, 60), "Delete\nTable")) 
				{

					tables.savedTables.Remove(textAreaString);
					if (tables.savedTables.Count > 0){
						textAreaString = tables.savedTables.Keys.ElementAt(0);
						GUI.FocusControl(textAreaString);
					} else {
						textAreaString = "enter table name";
					}
				}
			}			

			EndGUI();
		}
	}
}
}
