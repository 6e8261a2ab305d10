/*
 * Draws a scaled on-screen panel with two layouts chosen by demo.mode. The gallery layout edits
 * the dice count and static roll options (toggles and counters) that other classes can read. The
 * roll layout shows guitext.total, switches modes and saves, loads or deletes entries in
 * tables.savedTables under a typed name. Update copies the panel offset from shtorka3 and converts
 * it to `top`, which OnGUI adds to every control's y. Each OnGUI branch wraps its drawing in a
 * BeginGUI/EndGUI pair so controls use a 384x512 virtual canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class shtorka1 : MonoBehaviour 
{
	static public bool toggleBoolExpl = false;
	static public bool toggleBoolPenetr = false;
	static public bool toggleBoolDropLowest = false;
	static public bool toggleBoolTargetCount = false;
	static public bool toggleBoolTakeHighest = false;
	static public bool toggleBoolRerollOnes = false;
	static public int BlindDraw = 0;
	static public int TargetCount = 0;
	static public int DropLowest = 0;
	static public int TakeHighest = 0;
	static public int bonusMod = 0;
	private int MyBoxLeft;
	private int h;
	private int w;
	private int height;
	private int prevMode;

	public GUISkin blankSkin;
	private GUIStyle gs1;
	
	static float WIDTH  = 384f;
	static float HEIGHT = 512f;
	private static List<Matrix4x4> stack = new List<Matrix4x4>();
	
	public Dice dice;
	public demo dm;

	public Texture up;
	public Texture down;
	public Texture plus2;
	public Texture minus2;

	private string textAreaString = "enter table name";
	private TouchScreenKeyboard kb;
	private bool kbdone;
	
	private int iWIDTH = 384;
	private int iHEIGHT = 512;
	private int top;
	private int boxPos;
	private Vector2 scrollPosition = Vector2.zero;
	
	/// <summary>
	/// Pushes the current GUI.matrix and then scales uniformly so the 384x512 canvas fits the
	/// screen. On 1080x1920 the ratio is 0.5625, which is below 0.75, so the scale is 1080/384 =
	/// 2.8125. On 768x1024 the ratio equals 0.75, so the height branch gives 1024/512 = 2.
	/// </summary>
	public static void BeginGUI()
	{
		stack.Add(GUI.matrix);
		
		Matrix4x4 scale = new Matrix4x4();
		float width  = Screen.width;
		float height = Screen.height;
		float actualRatio = width / height;
		
		float ratio  = 1f;
		
		Vector3 offset = Vector3.zero;
		
		if (actualRatio < (WIDTH / HEIGHT))
		{
			ratio  = (Screen.width  / WIDTH);
		}
		else
		{
			ratio  = (Screen.height / HEIGHT);
		}
		
		scale.SetTRS(offset, Quaternion.identity, Vector3.one * ratio);
		
		GUI.matrix *= scale;
	}
	
	/// <summary>
	/// Restores and pops the matrix pushed by BeginGUI. Each BeginGUI needs exactly one EndGUI, and
	/// EndGUI on an empty stack would index -1.
	/// </summary>
	public static void EndGUI()
	{
		GUI.matrix = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
	}
	
	void Start()
	{
		h = Screen.height;
		w = Screen.width;
		// Gives the screen height in 384-wide virtual units, using integer math with the multiply
		// done first. For 1080x1920: 737280/1080 = 682. It sizes the saved-table list and places
		// the Save/Load/Delete row.
		height = iWIDTH * Screen.height / Screen.width;
		
		kb = new TouchScreenKeyboard(textAreaString, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
		kb.active = false;
	}
	
	 void Update()
	 {
		MyBoxLeft = shtorka3.MyBoxLeft;
		boxPos = shtorka3.boxPos;
		// Converts shtorka3.boxPos from screen pixels to virtual units using the width-based
		// scale. For 1080x1920 with boxPos 960: 960*384/1080 = 341.
		top = (Screen.height - boxPos)*iWIDTH/Screen.width;
		
		// kbdone is set only when the name button opens a keyboard, so the text is copied back
		// once per opened keyboard and the flag is then cleared.
		if (kb.done && kbdone)
		{
			textAreaString = kb.text;
			kb.active = false;
			kbdone = false;
		}
	 }
	 
	/// <summary>
	/// Clears the three other exclusive toggles and returns true. The caller assigns that true back
	/// to its own toggle, so at most one of Exploding, Penetrating and Reroll ones stays on.
	/// </summary>
	private bool setMeOnly()
	{
		bool b = false;
		toggleBoolTargetCount = b;
		toggleBoolRerollOnes = b;
		toggleBoolPenetr = b;
		toggleBoolExpl = b;
		return true;
	}
	
	void OnGUI()
	{
		// The outer test admits four modes, but each inner block also needs a narrower mode and
		// boxPos > 0 before it draws anything.
		if((demo.mode == demo.MODE_GALLERY || demo.mode == demo.MODE_DICE_SHTORKA) && demo.showSliderPanelGall
		|| (demo.mode == demo.MODE_ROLL || demo.mode == demo.MODE_ROLL_SHTORKA) && demo.showSliderPanelRoll)
		{
		
			if(demo.showSliderPanelGall && demo.mode == demo.MODE_GALLERY && (boxPos > 0))
			{
				BeginGUI();
				GUI.depth = 0;
				GUI.skin = blankSkin;
				if(demo.theme == "_s")
				{
					// The non-short-circuit & still draws the plus button when the dice limit is
					// reached. A click then has no effect.
					if((dice.countdType() + guitext3.diceNum < demo.MAX_DICE_NUMBER) & GUI.Button(new Rect(10+300, 5+top, 56, 56), plus2))
					{
						guitext3.diceNum++;
					}
					// The four labels drawn one pixel off in style 2, followed by one in style 0
					// on top, give the count an outline.
					GUI.Label(new Rect(146, top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[2]);
					GUI.Label(new Rect(144, top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[2]);
					GUI.Label(new Rect(145, 1+top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[2]);
					GUI.Label(new Rect(145, -1+top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[2]);
					GUI.Label(new Rect(145, 0+top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[0]);
					if((guitext3.diceNum > 1) & GUI.Button(new Rect(25, 5+top, 56, 56), minus2))
					{
						guitext3.diceNum--;
					}
				}
				else
				{
					GUI.Label(new Rect(145, 5+top, 100, 56), string.Empty+guitext3.diceNum, blankSkin.customStyles[1]);
					if((dice.countdType() + guitext3.diceNum < demo.MAX_DICE_NUMBER) & GUI.Button(new Rect(10+300, 5+top, 56, 56), up))
					{
						guitext3.diceNum++;
					}
					if((guitext3.diceNum > 1) & GUI.Button(new Rect(25, 5+top, 56, 56), down))
					{
						guitext3.diceNum--;
					}
				}
				if(shtorka3.pos > 1)
				{
					// The assignment stores the toggle's new state. When the toggle is on,
					// setMeOnly switches off the others.
					if(toggleBoolExpl = GUI.Toggle(new Rect(20, 240+top, 200, 40), toggleBoolExpl, "Exploding"))
					{
						toggleBoolExpl = setMeOnly();
					}
					if(toggleBoolPenetr = GUI.Toggle(new Rect(20, 280+top, 200, 40), toggleBoolPenetr, "Penetrating"))
					{
	        	        toggleBoolPenetr = setMeOnly();
					}
					if(toggleBoolRerollOnes = GUI.Toggle(new Rect(20, 320+top, 200, 40), toggleBoolRerollOnes, "Reroll ones"))
					{
				        toggleBoolRerollOnes = setMeOnly();
					}
	
					GUI.Label(new Rect(48, 160+top, 200, 40), "Drop lowest");
					if(GUI.Button(new Rect(300, 150+top, 40, 40), plus2))
					{
						DropLowest++;
					}
		            GUI.Label(new Rect(270, 150+top, 60, 48), string.Empty+DropLowest, "textfield");
					// GUI.Button runs first, so the minus button is drawn even at zero. The
					// counter cannot go below zero.
					if(GUI.Button(new Rect(220, 150+top, 40, 40), minus2) && (DropLowest > 0))
					{
						DropLowest--;
					}
	
					GUI.Label(new Rect(48, 200+top, 200, 40), "Keep highest");
					if(GUI.Button(new Rect(300, 190+top, 40, 40), plus2))
					{
						TakeHighest++;
					}
		            GUI.Label(new Rect(270, 190+top, 60, 48), string.Empty+TakeHighest, "textfield");
					if(GUI.Button(new Rect(220, 190+top, 40, 40), minus2) && (TakeHighest > 0))
					{
						TakeHighest--;
					}
	
					GUI.Label(new Rect(48, 360+top, 150, 60), "Target Count");
					if(GUI.Button(new Rect(300, 350+top, 40, 40), plus2))
					{
						TargetCount++;
					}
		            GUI.Label(new Rect(270, 350+top, 60, 48), string.Empty+TargetCount, "textfield");
					if(GUI.Button(new Rect(220, 350+top, 40, 40), minus2) && (TargetCount > 0))
					{
						TargetCount--;
					}
	
					GUI.Label(new Rect(48, 400+top, 150, 60), "Blind Draw");
					if(GUI.Button(new Rect(300, 390+top, 40, 40), plus2))
					{
						BlindDraw++;
					}
		            GUI.Label(new Rect(270, 390+top, 60, 48), string.Empty+BlindDraw, "textfield");
					if(GUI.Button(new Rect(220, 390+top, 40, 40), minus2) && (BlindDraw > 0))
					{
						BlindDraw--;
					}
	
					// Unlike the other counters, Bonus has no lower bound and can go negative.
					GUI.Label(new Rect(48, 445+top, 90, 60), "Bonus");
					if(GUI.Button(new Rect(300, 440+top, 40, 40), plus2))
					{
						bonusMod++;
					}
		            GUI.Label(new Rect(260, 440+top, 60, 48),
					string.Empty+((Mathf.Sign(bonusMod) > 0) ? "+" : "")+bonusMod, "textfield");
					if(GUI.Button(new Rect(220, 440+top, 40, 40), minus2))
					{
						bonusMod--;
					}
				}
				EndGUI();
			}
			
			if(demo.showSliderPanelRoll && demo.mode == demo.MODE_ROLL && (boxPos > 0))
			{
				BeginGUI();
				GUI.depth = 0;
				GUI.skin = blankSkin;
				if(demo.theme == "_s")
				{
					// Switching to gallery mode is blocked while demo.paused is set. Switching to
					// remove mode has no such check.
					if(GUI.Button(new Rect(10+300, 5+top, 56, 56), plus2) && !demo.paused)
					{
						dm.SetMode(demo.MODE_GALLERY);
					}
					GUI.Label(new Rect(121, 0+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[2]);
					GUI.Label(new Rect(119, 0+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[2]);
					GUI.Label(new Rect(119, 1+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[2]);
					GUI.Label(new Rect(119, -1+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[2]);
					GUI.Label(new Rect(120, 0+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[0]);
					if(GUI.Button(new Rect(25, 5+top, 56, 56), minus2))
					{
						dm.SetMode(demo.MODE_REMOVE);
					}
				}
				else
				{
					GUI.Label(new Rect(120, 5+top, 150, 56), string.Empty+guitext.total, blankSkin.customStyles[1]);
					if(GUI.Button(new Rect(10+300, 5+top, 56, 56), up) && !demo.paused)
					{
						dm.SetMode(demo.MODE_GALLERY);
					}
					if(GUI.Button(new Rect(20, 5+top, 56, 56), down))
					{
						dm.SetMode(demo.MODE_REMOVE);
					}
				}
				if(shtorka3.pos > 1)
				{
					GUILayout.BeginArea(new Rect(50, 240+top, 250, height/3));
					scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(250),GUILayout.Height(height/3));
					
					// Each saved name becomes a focusable button under its own key, so clicking it
					// selects that name and gives it keyboard focus.
					foreach (KeyValuePair<string, string[]> KVP in tables.savedTables) {
						GUI.SetNextControlName(KVP.Key);
						if (GUILayout.Button(KVP.Key, "textfield"))
						{
							textAreaString = KVP.Key;
					        GUI.FocusControl(KVP.Key);
						}
					}
					GUILayout.EndScrollView();
					GUILayout.EndArea();
					// Runs every frame: when no named control has focus, the shown name falls back
					// to the placeholder.
					if (GUI.GetNameOfFocusedControl() == string.Empty)
						textAreaString = "enter table name";

					GUI.Label(new Rect(60, 140+top, 200, 60), "table name:");
					GUI.SetNextControlName("textareastring");
					// Closes any earlier keyboard and opens a new one with the current name.
					// Update copies its text back when it finishes.
					if (GUI.Button(new Rect(60, 160+top, 300, 60), textAreaString, "textfield"))
					{
			            kb.active = false;
						kb = TouchScreenKeyboard.Open((textAreaString));
						GUI.FocusControl("textareastring");
						kbdone = true;
					}
					// All three buttons sit at three-quarters of the virtual height, offset by
					// top.
					if(GUI.Button(new Rect(40, 24*height/32+top, 80, 60), "Save\nTable"))
					{
						// Each entry stores the dice string at index 0 and the table texture name
						// at index 1. Saving under an existing name overwrites it.
						if(!tables.savedTables.ContainsKey(textAreaString))
							tables.savedTables.Add(textAreaString, new string[] {dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName});
						else
							tables.savedTables[textAreaString] = new string[] {dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName};
					}
					if(GUI.Button(new Rect(140, 24*height/32+top, 80, 60), "Load\nTable"))
					{
						// The dice on the table are replaced only if the name exists. The
						// background is then loaded from the saved texture name.
						if(tables.savedTables.ContainsKey(textAreaString))
						{
							dice.removeDiceOnTable(demo.table);
							dice.setDiceOnTable(demo.table, tables.savedTables[textAreaString][0]);
							dm.loadBG(tables.savedTables[textAreaString][1]);
						}
					}
					if(GUI.Button(new Rect(240, 24*height/32+top, 80, 60), "Delete\nTable"))
					{
						tables.savedTables.Remove(textAreaString);
						// After removal, the first remaining key in enumeration order becomes the
						// current name. When none are left, the placeholder is restored.
						if(tables.savedTables.Count > 0)
						{
							textAreaString = tables.savedTables.Keys.ElementAt(0);
							GUI.FocusControl(textAreaString);
						}
						else
						{
							textAreaString = "enter table name";
						}
					}
				}
				EndGUI();
			}
		}
	}
}
