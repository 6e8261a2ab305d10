/*
 * Runs the die gallery screen: a row of die types and a row of colors above a large preview die
 * that the user spins by dragging. Start finds the gallery camera and the DiceTypes and DiceColors
 * parents, records the visible edges lp and rp, and builds both rows. Update shows or hides the
 * gallery to follow demo.mode and turns taps in the two row bands into a new type or color.
 * FixedUpdate applies the transparency value, scrolls both rows by the scrollbar change and
 * rotates or flings the preview die. OnGUI draws the scrollbar and transparency slider whose
 * values FixedUpdate reads. The static galleryDie string holds the choice as "type-color" and is
 * split on '-' wherever one half is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class gallery : MonoBehaviour
{
    public LinkedSpriteManager sm;

    /// <summary>
    /// Current choice as "type-color", for example "d4-black"; Split('-')[0] is the type and [1]
    /// the color.
    /// </summary>
    static public string galleryDie = "d4-black";
    /// <summary>
    /// Base position of the preview die; SetGalleryDie adds an offset that depends on demo.p_mode
    /// and demo.adsHeight.
    /// </summary>
    static Vector3 startPosition = new Vector3(-8.4f, 0, 80);
    /// <summary>
    /// Alpha set by the vertical slider; FixedUpdate copies it to the preview material only when it
    /// differs from galleryDieTr.
    /// </summary>
    static public float trValue = 0.8f;
    /// <summary>
    /// A tap on any of these colors hides the transparency slider.
    /// </summary>
    static public string[] noTrColors = new string[] { "gold", "silver", "red2", "blue2", "viol2", "yellow2", "granate2", "black2", "green2" };
    private GameObject galleryDieObject;

    private bool dragging;
    private Vector2 dragStart;
    private Vector3 dragStartAngle;
    private Vector3 dragLastAngle;
    /// <summary>
    /// Last alpha written to the material; it starts equal to trValue, so nothing is written until
    /// the slider moves.
    /// </summary>
    private float galleryDieTr = 0.8f;

    private GameObject camGallery;
    private bool showTransparency = true;
    /// <summary>
    /// True between activateGallery and deactivateGallery, so Update calls each of them only when
    /// demo.mode changes.
    /// </summary>
    private bool activestate = false;
    public Dice2 dice;
    GameObject die;

    private List<GalleryDie> diceSlider = new List<GalleryDie>();
    private List<GalleryDie> colorSlider = new List<GalleryDie>();
    /// <summary>
    /// Order here is the slot order of the color row, used both to build it and to map a tap to a
    /// color.
    /// </summary>
    String[] dieColors = new string[] {"gold", "white", "black", "red", "orange", "yellow", "green", "azure", "blue", "magenta", "granite", "wood" };
    /// <summary>
    /// Built-in types in slot order; each gets a sprite tile in setDiceTypes2, and custom types
    /// follow in later slots.
    /// </summary>
    String[] d = new string[] { "d2", "d4", "d6p", "d6", "d8", "d0_9", "d10", "d%", "d12", "d20", "dC", "dF" };
    /// <summary>
    /// Start rotation for row dice, keyed by the first entry of a type's Dice2.dList value; a
    /// missing key gives Vector3.zero.
    /// </summary>
    Dictionary<string, Vector3> dAngles = new Dictionary<string, Vector3> {
        {"2", new Vector3(319,337,180)},
        {"4", new Vector3(16,64,330)},
        {"6", new Vector3(0,20,10)},
        {"8", new Vector3(90,20,0)},
        {"10", new Vector3(0,320,0)},
        {"12", new Vector3(44.5f,293.6f,185.3f)},
        {"20", new Vector3(280,287,0)},
        {"24", new Vector3(280,287,0)},
    };

    private List<GameObject> sliders = new List<GameObject>();
    /// <summary>
    /// Keys of Dice2.dList without the built-ins in d, so only custom types, in the order they are
    /// laid out after the sprites.
    /// </summary>
    private List<string> dl;
    protected List<Sprite> typeSprites = new List<Sprite>();
    Vector2 fp = new Vector2();
    Vector2 pp = new Vector2();

    /// <summary>
    /// sliderPos comes from the scrollbar; dicePos is the offset already applied to both rows, and
    /// FixedUpdate moves them by the difference.
    /// </summary>
    float sliderPos = 0;
    float dicePos = 0;
    float touchStartTime;

    public GameObject diceType;
    GameObject DiceTypes;
    GameObject DiceColors;

    void Start()
    {
        camGallery = GameObject.Find("/Camera");
        DiceTypes = GameObject.Find("/DiceTypes");
        DiceColors = GameObject.Find("/DiceColors");

        // World points at the left and right viewport edges, 10% up and 9.9 deep; lp.z is the
        // origin of both rows and rp.z - lp.z the visible row length.
        lp = camGallery.camera.ViewportToWorldPoint(new Vector3(0, 0.1f, 9.9f));
        rp = camGallery.camera.ViewportToWorldPoint(new Vector3(1, 0.1f, 9.9f));

        // Build the type row, then the color row for the current type, then hide everything until
        // demo.mode asks for the gallery.
        setDiceTypes2();
        setDiceColors(galleryDie.Split('-')[0]);
        deactivateGallery();
    }

    Vector3 lp;
    Vector3 rp; 
    
    void Awake()
    {
    }

    void Update()
    {
        if ((demo.mode==demo.MODE_GALLERY) && !activestate)
            activateGallery();
        if ((demo.mode != demo.MODE_GALLERY) && activestate)
            deactivateGallery();

        if ((demo.mode == demo.MODE_GALLERY) && (shtorka3.pos<2))
        {
            // Taps are read only outside the editor; a press is handled on the frame it goes down.
            if (!Application.isEditor && Input.GetMouseButtonDown(0))
            {
                Vector3 touch = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                // Turning the tap into a world point at depth 10 lets its z be compared with lp.z
                // and the 1.5-unit slots.
                Vector3 t2 = camGallery.camera.ViewportToWorldPoint(new Vector3(touch.x, touch.y, 10));

                if ((touch.y >= 0.85f) && (touch.y <= 0.95f))
                {
                    // This joined list has to match the row layout in setDiceTypes2: built-ins
                    // first, then custom types.
                    string[] dArr = d.Concat(dl.ToArray()).ToArray();
                    // Slot = round((z - lp.z)/1.5 - 0.6 + sliderPos/1.5). Example: z = lp.z + 3.9
                    // with sliderPos 0 gives 2.6 - 0.6 = 2, which is "d6p". A tap past either end
                    // of the row picks nothing.
                    int slot = Mathf.RoundToInt(-0.6f + (t2.z - lp.z) / 1.5f + (1.0f / 1.5f) * sliderPos);
                    if ((slot < 0) || (slot >= dArr.Length)) return;
                    string dd = dArr[slot];
                    // The color is kept and only the type changes; the color row is then rebuilt
                    // so it shows the new type.
                    SetGalleryDie(dd + "-" + galleryDie.Split('-')[1]);
                    setDiceColors(dd);
                }
                else if ((touch.y >= 0.7f) && (touch.y < 0.85f))
                {
                    // The band from 0.7 to 0.85 is the color row, which uses the same slot maths
                    // because setDiceColors places dice at 0.9 + lp.z + i * 1.5 - sliderPos; taps
                    // above 0.95 or below 0.7 are ignored here.
                    int slot = Mathf.RoundToInt(-0.6f + (t2.z - lp.z) / 1.5f + (1.0f / 1.5f) * sliderPos);
                    if ((slot < 0) || (slot >= dieColors.Length)) return;
                    string c = dieColors[slot];
                    SetGalleryDie(galleryDie.Split('-')[0] + "-" + c);
                    // Colors in noTrColors hide the transparency slider; any other color shows it
                    // again.
                    if (noTrColors.Contains(c))
                        showTransparency = false;
                    else
                        showTransparency = true;
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (demo.mode == demo.MODE_GALLERY)
        {
            if (trValue != galleryDieTr)
            {
                galleryDieTr = trValue;
                // Only the alpha changes; the material's red, green and blue are written back
                // unchanged.
                galleryDieObject.renderer.material.SetColor("_Color", new Color(galleryDieObject.renderer.material.color.r, galleryDieObject.renderer.material.color.g, galleryDieObject.renderer.material.color.b, trValue));
            }

            if (sliderPos != dicePos)
            {
                // Both rows move by the same amount along -z. Example: sliderPos 3 and dicePos 0
                // move them by -3, then dicePos becomes 3 so the next step moves nothing.
                DiceTypes.transform.Translate(0, 0, -(sliderPos - dicePos), Space.World);
                DiceColors.transform.Translate(0, 0, -(sliderPos - dicePos), Space.World);
                dicePos = sliderPos;
            }

            if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                Vector3 relPos = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                // Drags count only in the lower 60% of the screen and right of the left tenth.
                if ((relPos.y < 0.6f) && (relPos.x > 0.1f))
                {
                    if (Input.GetMouseButton(0))
                    {
                        if (!dragging)
                        {
                            // First frame of a drag stores the start point and angle, and stops
                            // any spin so the die stays under the finger.
                            dragging = true;
                            dragStart = Input.mousePosition;
                            dragStartAngle = galleryDieObject.transform.eulerAngles;
                            galleryDieObject.rigidbody.angularVelocity = Vector3.zero;
                        }
                        else
                        {
                            Vector2 newAngle = Input.mousePosition;
                            newAngle = newAngle - dragStart;
                            Vector2 normAngle = newAngle.normalized;
                            // Each frame resets the die to its drag-start angle and applies the
                            // whole drag again, so rotation does not build up frame after frame.
                            galleryDieObject.transform.eulerAngles = dragStartAngle;

                            Vector3 up = Vector3.up;
                            // Lerp with t = 1 returns the die's position, so fwd is the die's
                            // direction from the world origin, turned 45° about y and flattened.
                            Vector3 fwd = Vector3.Lerp(camGallery.transform.position, galleryDieObject.transform.position, 1).normalized;
                            fwd = Quaternion.Euler(0, 45, 0) * fwd;
                            fwd.y = 0;

                            Vector3 rotv = fwd * normAngle.y + up * normAngle.x * -1;
                            // Vertical drag turns about fwd, horizontal drag about -up; the angle
                            // is 0.6° per pixel, so a 100-pixel drag turns 60°.
                            galleryDieObject.transform.RotateAround(galleryDieObject.transform.position, rotv, newAngle.magnitude * 0.6f);
                            dragLastAngle = rotv;
                        }
                    }
                    else if (Input.GetMouseButtonUp(0) && dragging)
                    {
                        // On release the last axis gets an impulse torque of 0.4; with angularDrag
                        // 0.01 the die keeps spinning for a long time.
                        float throwForce = 0.4f;
                        dragging = false;

                        galleryDieObject.rigidbody.AddTorque(dragLastAngle.normalized * throwForce, ForceMode.Impulse);
                    }
                }
            }
        }
    }


    void OnGUI()
    {
        if (demo.mode == demo.MODE_GALLERY)
        {
            float offS = 0.215f;

            Matrix4x4 m = new Matrix4x4();
            // Every GUI rect below is multiplied by 1.5 on screen, so Screen.width / 48 ends up as
            // Screen.width / 32.
            m.SetTRS(Vector3.zero, Quaternion.identity, Vector3.one * 1.5f);
            GUI.matrix *= m;

            #region slider
            // The scrollbar appears only when the row is longer than the visible length. Example:
            // 12 types take 18 units, more than a 15-unit view.
            if ((Dice2.dList.Count*1.5f > (rp.z-lp.z)))
            {
                // The maximum is 1.5 * (Count + 1) - visible + 0.9, never below 0; with 12 types
                // and a 15-unit view that is 19.5 - 15 + 0.9 = 5.4.
                sliderPos = GUI.HorizontalScrollbar(new Rect(Screen.width / 48, 0.205f*Screen.height, 46*Screen.width/72, Screen.width / 36), sliderPos, 0.1f * Dice2.dList.Count, 0.0F, Mathf.Max(1.5f*(Dice2.dList.Count+1) - (rp.z - lp.z)+0.9f, 0));
                // Moves the transparency slider down so it sits below the scrollbar.
                offS = 0.24f;
            }
            #endregion
            #region transparency
            // Top value 1 and bottom value 0, so the top of the slider is fully opaque.
            if (showTransparency)
                trValue = GUI.VerticalSlider(
                    new Rect(Screen.width / 48, offS * Screen.height, Screen.width / 48, Screen.height * 0.25f),
                    trValue, 1.0f, 0.0f);
            #endregion
        }
    }

    public void SetGalleryDie(string die)
    {
        // Angle and spin used when there is no previous preview die.
        Vector3 gda = new Vector3(-90,-65,0);
        Vector4 gdv = Vector4.zero;

        // When a preview die is replaced, its angle and spin carry over to the new one; the old
        // object is deactivated, then destroyed.
        if ((galleryDie != string.Empty) && (galleryDieObject!=null))
        {
            gda = galleryDieObject.transform.eulerAngles;
            gdv = galleryDieObject.rigidbody.angularVelocity;
            galleryDieObject.active = false;
            Destroy(galleryDieObject);
        }

        galleryDie = die;
        string[] gd = galleryDie.Split('-');

        // In p_mode the die sits 0.5 along z; otherwise it moves 0.5 left and back by a quarter of
        // the visible row length. Both shift x by 0.01 per unit of adsHeight.
        if(demo.p_mode)
            galleryDieObject = dice.createDie2(gd[0], startPosition + new Vector3(-0.01f*demo.adsHeight, 3.8f, 0) + (showTransparency ? new Vector3(0,0,0.5f) : new Vector3(0, 0, 0.5f)), 5, gda, gd[1]);
        else
            galleryDieObject = dice.createDie2(gd[0], startPosition + new Vector3(-0.5f - 0.01f * demo.adsHeight, 3.8f, -0.25f*(rp.z - lp.z)), 5, gda, gd[1]);

        galleryDieObject.tag = "galleryDie";
        // Gravity off and position frozen, so the die can only rotate in place.
        galleryDieObject.rigidbody.useGravity = false;
        galleryDieObject.rigidbody.constraints = RigidbodyConstraints.FreezePosition;
        galleryDieObject.rigidbody.angularDrag = 0.01f;
        galleryDieObject.rigidbody.drag = 0.01f;
        galleryDieObject.name = "galleryDie";

        // A new die gets a small spin about -y; a replacement keeps the old spin, unless that spin
        // was exactly zero.
        if (gdv == Vector4.zero)
            galleryDieObject.rigidbody.AddTorque(new Vector3(0, -0.4f, 0), ForceMode.Impulse);
        else
            galleryDieObject.rigidbody.angularVelocity = gdv;
    }

    public void setDiceColors(string dieType)
    {
        // Old color dice are destroyed, and unused assets are unloaded before the row is rebuilt.
        for (int i = 0; i < colorSlider.Count; i++)
            Destroy(colorSlider[i].gameObject);
        colorSlider.Clear();
        colorSlider.TrimExcess();
        Resources.UnloadUnusedAssets();

        for (int i = 0; i < dieColors.Length; i++)
        {
            Vector3 startAngle = dAngles.ContainsKey(Dice2.dList[dieType][0]) ? dAngles[Dice2.dList[dieType][0]] : Vector3.zero;
            // Color dice sit at x -14.8, beside the type row. Taking away sliderPos lines them up
            // with the scrolled parent, since they keep their world position when re-parented;
            // with i = 2 and sliderPos 3, z = lp.z + 0.9.
            die = dice.createDie2(dieType, new Vector3(-14.8f, 3, 0.9f + lp.z + i * 1.5f - sliderPos), 1.5f, startAngle, dieColors[i]);
            // Kinematic, so row dice are not moved by physics.
            die.rigidbody.isKinematic = true;
            die.transform.parent = DiceColors.transform;
            colorSlider.Add(new GalleryDie(die));
        }
    }

    public void activateGallery()
    {
        activestate = true;

        DiceColors.SetActiveRecursively(true);
        DiceTypes.SetActiveRecursively(true);

        camGallery.camera.enabled = true;

        // If the camera's left edge has moved since lp was last read, both rows move by the same z
        // change so they stay lined up with lp.
        Vector3 new_lp = camGallery.camera.ViewportToWorldPoint(new Vector3(0, 0.1f, 9.9f));
        if (new_lp!=lp)
        {
            DiceTypes.transform.Translate(0, 0, -lp.z + new_lp.z, Space.World);
            DiceColors.transform.Translate(0, 0, -lp.z + new_lp.z, Space.World);
        }
        lp = new_lp;
        rp = camGallery.camera.ViewportToWorldPoint(new Vector3(1, 0.1f, 9.9f));

        // Rebuilds the preview die, since deactivateGallery only hid it; SetGalleryDie copies its
        // angle and spin.
        SetGalleryDie(galleryDie);
    }

    public void deactivateGallery()
    {
        camGallery.camera.enabled = false;
        activestate = false;

        // The preview die is hidden, not destroyed, so activateGallery can still read its angle
        // and spin.
        if (galleryDieObject != null)
            galleryDieObject.active = false;

        DiceColors.SetActiveRecursively(false);
        DiceTypes.SetActiveRecursively(false);
    }

    /// <summary>
    /// Builds one inactive, unparented die per Dice2.dList entry in the given color, 1.5 units
    /// apart starting at lp.z + 0.9.
    /// </summary>
    public void setDiceTypes(string dieColor = "white")
    {
        int p = 0;

        for (int i = 0; i < diceSlider.Count; i++)
        {
            GalleryDie d = diceSlider[i];
            Destroy(d.gameObject);
        }
        diceSlider.Clear();

        foreach (KeyValuePair<string, string[]> kv in Dice2.dList)
        {
            Vector3 startAngle = dAngles.ContainsKey(kv.Value[0]) ? dAngles[kv.Value[0]] : Vector3.zero;
            die = dice.createDie2(kv.Key, new Vector3(-16.5f, 3, 0.9f + lp.z + p * 1.5f - sliderPos), 1.5f, startAngle, dieColor);
            die.rigidbody.isKinematic = true;
            die.active = false;
            diceSlider.Add(new GalleryDie(die));
            p++;

        }
    }

    public void setDiceTypes2()
    {
        GameObject dt;
        // Sprites from an earlier build are destroyed and removed from the sprite manager before
        // new ones are made.
        foreach (Sprite s in typeSprites)
        {
            Destroy(s.client);
            sm.RemoveSprite(s);
        }

        // The scroll offsets go back to 0, so the new row is laid out unscrolled.
        sliderPos = 0;
        dicePos = 0;

        int p = 0;

        dl = Dice2.dList.Keys.ToList();
        foreach (string str in d)
        {
            // Each built-in type leaves dl here, so only custom types remain for the die loop
            // below.
            if (dl.Contains(str))
                dl.Remove(str);

            dt = Instantiate(diceType, new Vector3(-16.6f, 3, 0.9f + lp.z + p * 1.5f), Quaternion.identity) as GameObject;
            dt.name = "type_" + str;
            // Turned -90° about y so the sprite faces the gallery camera.
            dt.transform.Rotate(new Vector3(0, -90, 0));
            dt.transform.parent = DiceTypes.transform;
            // Atlas cell: column p % 8 and row p / 8 + 1, each 128 by 117. Example: p = 9 gives x
            // 128, y 117 * 2 + 1 = 235.
            typeSprites.Add(sm.AddSprite(dt,10,10,128 * (p%8),  117* (Mathf.FloorToInt(p / 8) + 1) + 1, 128, 117, false));
            sliders.Add(dt);
            p++;
        }

        int s2 = 0;
        foreach(string str in dl)
        {
            Vector3 startAngle = dAngles.ContainsKey(Dice2.dList[str][0]) ? dAngles[Dice2.dList[str][0]] : Vector3.zero;
            // Custom dice come after the sprites, in the same 1.5 slots as the slot maths in Update.
            die = dice.createDie2(str, new Vector3(-16.6f, 3, 0.9f + lp.z + p * 1.5f + 1.5f * s2 - sliderPos), 1.5f, startAngle, "white");
            die.rigidbody.isKinematic = true;
            // Custom type dice are tagged and named by their dList key.
            die.tag = "customType";
            die.name = str;
            die.transform.parent = DiceTypes.transform;
            s2++;
        }
    }
}
