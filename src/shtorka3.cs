/*
 * Moves a panel that slides up from the bottom of the screen and keeps its position in static
 * fields that shtorka2 reads. boxPos is the panel's height above the bottom in pixels. Update lets
 * the player drag the panel's top strip and, on release or on Space or Return, starts AnimateBox,
 * which steps boxPos to a folded, middle or open rest position. Update also sorts boxPos into pos
 * 0, 1 or 2, which picks how OnGUI draws the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class shtorka3 : MonoBehaviour {	


	public GUISkin blankSkin; 
	public Texture2D fone2;
	GUIStyle gs1;


	public static bool sliderPanelPull = false;
	public static int boxPos = Screen.height/8;
	public static int pos = 0;



	//for HideShow1
	public static int MyBoxLeft;
	private static int h, w, areaWidth, areaHeight, sliderPanelWidth, sliderPanelHeight;
	/// <summary>
	/// Direction of the last drag or key press; AnimateBox uses it to decide which rest position a
	/// panel between two of them settles at.
	/// </summary>
	private static bool expand;

	// HideShow1 variables
	private int prevMode;
	private Vector2 tchBegin;
	private Rect tBoxArt, tBoxRect;

	//Bankcardpanel Positions
	public static int startPosition, endPosition, midPosition, prevPos;

	private float tchTime;
	private bool beginPull;

	void Start () 
	{
		initShtorka();
		gs1 = new GUIStyle();
		gs1.hover.background = fone2;
		gs1.alignment = TextAnchor.MiddleCenter;
		gs1.normal.textColor = Color.white;
		gs1.hover.textColor = Color.white;
	}


	/// <summary>
	/// Rest positions in pixels above the bottom. Example: h 1080 and adsHeight 100 give areaHeight
	/// 67, start 100, middle 235 and open 1013, and the panel begins at the middle.
	/// </summary>
	public static void initShtorka()
	{
		h = Screen.height;
		w = Screen.width;

		// HideShow1 variables initialization
		areaWidth = Screen.width;
		areaHeight = Screen.height/16;// 0.0625f part of screen
		MyBoxLeft = 0;

		sliderPanelHeight = 3*h/4;
		sliderPanelWidth = 3*h/4;


		expand = true;

		//Some Initializations for Banckcard Panel
		startPosition = demo.adsHeight;
		midPosition = startPosition + h/8;
		endPosition = h-areaHeight;

		boxPos = midPosition;
	}


	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) 
		{
			// StartCoroutine runs AnimateBox up to its first yield at once, so it reads expand
			// before the flip below.
			StartCoroutine(AnimateBox());
			expand = !expand;
		}
		
		// Within 10 pixels of a rest position counts as resting there: with start 100 and middle
		// 235, boxPos 105 gives 0, 240 gives 1, and 150 or 600 give 2.
		if (boxPos < 10 + startPosition) 
		{
			pos = 0;  // Folded condition
		}
		else if ((boxPos > midPosition - 10) && (boxPos < midPosition + 10))
		{
			pos = 1;   // Middle condition
		} 
		else 
		{
			pos = 2;   // Unfolded condition
		}
		
		if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
		{
			if ((((demo.mode == demo.MODE_GALLERY || demo.mode == demo.MODE_DICE_SHTORKA) && demo.showSliderPanelGall && demo.p_mode) || ((demo.mode == demo.MODE_ROLL || demo.mode == demo.MODE_ROLL_SHTORKA) && demo.showSliderPanelRoll))) 
			{
				if (Input.GetMouseButtonDown(0) && inRect(Input.mousePosition,new Rect (0, h - areaHeight - boxPos, areaWidth, areaHeight)))
				{
					sliderPanelPull = true;
					tchBegin = Input.mousePosition;
					return;
				}
				else if(sliderPanelPull)
				{
					// Mouse y grows upward like boxPos, so the frame's vertical movement is added
					// directly and then clamped between startPosition and endPosition.
					boxPos = Mathf.Max(Mathf.Min(boxPos + Mathf.RoundToInt(Input.mousePosition.y - tchBegin.y), endPosition), startPosition);
					if ((tchBegin.y - Input.mousePosition.y) > 0)
					{
						expand = false;
					}
					else if((tchBegin.y - Input.mousePosition.y) < 0)
					{
						expand = true;
					}
					tchBegin = Input.mousePosition;					
				}

				// Any release while the panel is shown ends the drag and lets AnimateBox settle
				// the panel.
				if (Input.GetMouseButtonUp(0))
				{
					sliderPanelPull = false;
					StartCoroutine(AnimateBox());
				}
			}
		}
	}


	/// <summary>
	/// Mouse coordinates count y from the bottom and GUI rectangles from the top, so y is flipped
	/// first; points exactly on an edge do not count.
	/// </summary>
	private bool inRect(Vector2 pnt, Rect rect)
	{
		pnt.y = Screen.height - pnt.y;
		return (pnt.x > rect.xMin && pnt.x < rect.xMax && pnt.y > rect.yMin && pnt.y < rect.yMax);
	}

	void OnGUI() 
	{
		//Get new skin
		GUI.skin = blankSkin;//set new skin
		GUI.depth = 10;

		if (((demo.mode == demo.MODE_GALLERY || demo.mode == demo.MODE_DICE_SHTORKA) && demo.showSliderPanelGall) || ((demo.mode == demo.MODE_ROLL || demo.mode == demo.MODE_ROLL_SHTORKA) && demo.showSliderPanelRoll)) 
		{
			if ((demo.mode == demo.MODE_GALLERY || demo.mode == demo.MODE_DICE_SHTORKA) && demo.showSliderPanelGall) //only for menuShake
			{
				tBoxArt = new Rect (0, h - areaHeight - boxPos, areaWidth, areaHeight);
				tBoxRect = new Rect (0, h - areaHeight - boxPos, w, h);
				// When folded, only the strip is drawn with gs1. When folded or at the middle, the
				// body box uses an empty style and shows nothing; when open, it uses the skin's
				// box.
				if (pos == 0) 
				{
					GUI.Box (tBoxArt, "", gs1); //toggle button col 0
				}
				if ((pos == 0 || pos == 1)) 
				{
					GUI.Box (tBoxRect, "", new GUIStyle ());//back is trans 0 and mid
					
				} 
				else 
				{
					GUI.Box (tBoxRect, "");
				}
			}
			else if ((demo.mode == demo.MODE_ROLL || demo.mode == demo.MODE_ROLL_SHTORKA) && demo.showSliderPanelRoll) 
			{
				tBoxArt = new Rect (0, h - areaHeight - boxPos, areaWidth, areaHeight);
				tBoxRect = new Rect (0, h - areaHeight - boxPos, w, h);
				if (pos == 0) {
					GUI.Box (tBoxArt, "", gs1);
				}
				if ((pos == 0 || pos == 1)) {
					GUI.Box (tBoxRect, "", new GUIStyle ());
				} else {
					GUI.Box (tBoxRect, "");
				}
			}
		}
	}



	/// <summary>
	/// Steps boxPos toward one rest position by at most h/16 per frame, with Min preventing
	/// overshoot. When expanding, a panel at or below half the middle goes to start, one below one
	/// and a half middles goes to the middle, and a higher one opens fully. When collapsing, the
	/// limits are three quarters of the middle and one step below open. Example: h 1080, start 100,
	/// middle 235, collapsing from 500, goes 433, 366, 299, 235.
	/// </summary>
	private IEnumerator AnimateBox () 
	{
		if(expand)
		{
			if ((boxPos > startPosition ) && (boxPos <= midPosition/2))
			{				
				while(boxPos > startPosition) 
				{
					boxPos -= Mathf.Min(h/16 , boxPos - startPosition);
					yield return true;
				}
			}				
			else if((boxPos > midPosition/2) && (boxPos < midPosition)) 
			{				
				while((boxPos < midPosition)) 
				{
					boxPos += Mathf.Min(h/16 , midPosition - boxPos );
					yield return true;
				}
			}			
			else if((boxPos > midPosition && boxPos < 3*midPosition/2)) 
			{				
				while((boxPos > midPosition)) 
				{
					boxPos -= Mathf.Min(h/16 , boxPos - midPosition );
					yield return true;
				}
			}			
			else if((boxPos >= (3*midPosition/2) && boxPos < endPosition)) 
			{				
				while(boxPos < endPosition) 
				{
					boxPos += Mathf.Min(h/16 , endPosition - boxPos  );
					yield return true;
				}
			}
		}
		else
		{
			if((boxPos > startPosition) && ((boxPos <= (3*midPosition/4))))
			{				
				while(boxPos > startPosition) 
				{
					boxPos -= Mathf.Min(h/16 , boxPos - startPosition);
					yield return true;
				}
			}			
			else if((boxPos > (3*midPosition/4) && boxPos < midPosition)) 
			{				
				while(boxPos < midPosition) 
				{
					boxPos += Mathf.Min(h/16 , midPosition - boxPos );
					yield return true;
				}
			}			
			else if((boxPos > midPosition) && (boxPos < (endPosition-h/16))) 
			{				
				while((boxPos > midPosition)) 
				{
					boxPos -= Mathf.Min(h/16 , boxPos - midPosition  );
					yield return true;
				}
			}			
			else if(boxPos > (endPosition-h/16)) 
			{				
				while((boxPos < endPosition)) 
				{
					boxPos += Mathf.Min(h/16 , endPosition - boxPos );
					yield return true;
				}
			}
		}
	}
}
