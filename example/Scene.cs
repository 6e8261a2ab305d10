// The start's scene: what the engine would load from the game's scene and prefabs (engine assets,
// which are not written as files), built in code and wired as the scripts expect.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the objects Host needs after building: the object carrying the game scripts, the two
/// cameras Show projects through, and the demo script.
/// </summary>
public class Scene
{
    public GameObject main, rollCamera, gallCamera;
    public demo dm;

    /// <summary>
    /// The as cast gives null when the loaded object is not a Texture.
    /// </summary>
    static Texture Tex(string path) => Resources.Load(path) as Texture;

    /// <summary>
    /// Position is set first; the parent setter keeps world position, so position is in world space
    /// even with a parent.
    /// </summary>
    static GameObject Obj(string name, Vector3 position, Transform parent = null)
    {
        var g = new GameObject(name);
        g.transform.position = position;
        if (parent != null) g.transform.parent = parent;
        return g;
    }

    static Camera Cam(GameObject g, Vector3 euler)
    {
        g.transform.eulerAngles = euler;
        return g.AddComponent<Camera>();
    }

    static GameObject Prefab(string path, string tag, float scale = 1)
    {
        // Named after the last path segment and registered under the full path, so
        // "dice_prefabs/d6" gives an object named "d6".
        var g = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { tag = tag };
        Resources.Register(path, g);
        g.transform.localScale = scale * Vector3.one;
        return g;
    }

    /// <summary>
    /// Maps each built-in type to the Die subclass that reads its resting angles; d6p and dF share
    /// the d6 reader, dC the d8 and d0_9 and d% the d10. Every key of Dice2.dList must be here or
    /// the lookup in Prefabs throws KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<string, Type> faceReaders = new Dictionary<string, Type> {
        { "d2", typeof(Die_d2) }, { "d4", typeof(Die_d4) }, { "d6", typeof(Die_d6) }, { "d6p", typeof(Die_d6) },
        { "dF", typeof(Die_d6) }, { "d8", typeof(Die_d8) }, { "dC", typeof(Die_d8) }, { "d0_9", typeof(Die_d10) },
        { "d10", typeof(Die_d10) }, { "d%", typeof(Die_d10) }, { "d12", typeof(Die_d12) }, { "d20", typeof(Die_d20) } };

    static void Prefabs()
    {
        foreach (string key in Dice2.dList.Keys)
        {
            GameObject g = Prefab("dice_prefabs/" + key, "die");
            g.AddComponent<Renderer>().material = new Material(Shader.Find("Bumped Diffuse")) { name = key };
            g.AddComponent<Rigidbody>();
            g.AddComponent<AudioSource>();
            g.AddComponent<Collider>();
            // AddComponent<T> is generic, so reflection builds AddComponent for the reader type
            // chosen at run time.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(faceReaders[key]).Invoke(g, null);
        }
        Resources.Register("Materials/custom_mat", new Material(Shader.Find("Custom/Dice")) { name = "custom_mat" });
    }

    static LinkedSpriteManager SpriteManager(GameObject g, string texture)
    {
        var sm = g.AddComponent<LinkedSpriteManager>();
        // The 1024×1024 texture gives PixelCoordToUVCoord a size to divide by, e.g. pixel x 512
        // maps to u 0.5; its name carries the texture path.
        sm.material = new Material(Shader.Find("Sprite")) { mainTexture = new Texture2D(1024, 1024) { name = texture } };
        return sm;
    }

    /// <summary>Builds and wires the scene "Main"; the screen size must be set before.</summary>
    public static Scene Build()
    {
        var s = new Scene();
        // Prefabs come before any script is added. PlayerLoop.awake is still false here, so
        // AddComponent wakes nothing and the fields wired below are in place when Host.Start calls
        // PlayerLoop.Awake.
        Prefabs();
        s.main = new GameObject("Main");
        var dice2 = s.main.AddComponent<Dice2>();
        var dice = s.main.AddComponent<Dice>();
        var gall = s.main.AddComponent<gallery>();
        s.dm = s.main.AddComponent<demo>();
        var sh1 = s.main.AddComponent<shtorka1>();
        var sh2 = s.main.AddComponent<shtorka2>();
        var sh3 = s.main.AddComponent<shtorka3>();
        // Two sprite managers: controls goes to demo, dice_types to gallery.
        LinkedSpriteManager controls = SpriteManager(s.main, "textures/controls"), types = SpriteManager(s.main, "textures/dice_types");

        dice2.sh_hzhzhz = Shader.Find("Reflective/Bumped Specular");
        dice2.sh_07 = Shader.Find("Custom/sh_07");
        dice2.sh7 = Shader.Find("Custom/sh7");
        dice2.cubemap1 = new Cubemap { name = "cubemap1" };
        dice2.coin_metall = new Material(Shader.Find("Reflective/Bumped Specular")) { name = "coin_metall_mat" };
        dice2.bg1 = Tex("textures/bg/bg1"); dice2.bg4 = Tex("textures/bg/bg4"); dice2.bg5 = Tex("textures/bg/bg5");
        dice2.bg9 = Tex("textures/bg/bg9"); dice2.bg10 = Tex("textures/bg/bg10"); dice2.bg11 = Tex("textures/bg/bg11");
        dice2.bg12 = Tex("textures/bg/bg12"); dice2.trespesosNM = Tex("NM/trespesos_NM");
        dice.dice2 = dice2;

        gall.sm = types;
        gall.dice = dice2;
        gall.diceType = Prefab("diceType", "Untagged");

        var plane = Obj("Plane", Vector3.zero);
        plane.AddComponent<Renderer>().material = new Material(Shader.Find("Diffuse")) { name = "table" };
        plane.transform.localScale = new Vector3(1.8f, 1, 3.2f);
        var walls = new GameObject[4];
        // The walls are tagged but not placed or sized.
        for (int i = 0; i < 4; i++) walls[i] = new GameObject("wall" + (i + 1)) { tag = "wall" };
        Obj("PageSelectors", Vector3.zero);
        Obj("leftborder", Vector3.zero);
        Obj("rightborder", Vector3.zero);
        Obj("DiceTypes", Vector3.zero);
        Obj("DiceColors", Vector3.zero);
        Obj("Controls", Vector3.zero);

        s.rollCamera = Obj("Main Camera", new Vector3(0, 30, 0));
        s.rollCamera.tag = "MainCamera";
        // The roll camera sits 30 above the table looking straight down.
        Cam(s.rollCamera, new Vector3(90, 0, 0)).fieldOfView = 56;
        s.gallCamera = Obj("Camera", new Vector3(-11, 13, 80));
        // The gallery camera is orthographic and far from the table; Show projects the preview die
        // through it.
        Camera gc = Cam(s.gallCamera, new Vector3(90, 270, 0));
        gc.orthographic = true;
        gc.orthographicSize = 6.9f;
        // A third camera is built but disabled.
        Cam(Obj("Camera2", new Vector3(0, 30, -10)), new Vector3(70, 0, 0)).enabled = false;

        var g1 = Obj("guitext", Vector3.zero);
        g1.AddComponent<GUIText>();
        var gt = g1.AddComponent<guitext>();
        gt.hollow = new Font("hollow");
        gt.regular = new Font("regular");
        // The total text starts in the hollow font; Show reports the font's name.
        g1.guiText.font = gt.hollow;
        var g2 = Obj("guitext2", Vector3.zero);
        g2.AddComponent<GUIText>();
        g2.AddComponent<guitext2>();

        // Each string converts implicitly to a GUIStyle for the skin's custom styles.
        var skin = new GUISkin { name = "blankSkin", customStyles = new GUIStyle[] { "total", "total_l", "outline", "total_land" } };

        s.dm.dice = dice;
        s.dm.gall = gall;
        s.dm.plus = Tex("textures/plus_l");
        s.dm.minus = Tex("textures/minus_l");
        s.dm.minus2 = Tex("textures/remove_all");
        s.dm.minus3 = Tex("textures/back");
        s.dm.dots = Tex("textures/settings_l");
        s.dm.lines = Tex("textures/history_l");
        s.dm.playpause = Tex("textures/pause_l");
        s.dm.adsplace = Tex("textures/adsplace");
        // The page selector prefab is scaled 1.1 and given a collider, as is the button prefab
        // below.
        GameObject pSel = Prefab("p_sel", "pageSelector", 1.1f);
        pSel.AddComponent<Collider>();
        s.dm.p_sel = pSel;
        GameObject btn = Prefab("btn", "button");
        btn.AddComponent<Collider>();
        s.dm.btn = btn;
        s.dm.spriteMan = controls;
        s.dm.plane = plane;
        s.dm.wall1 = walls[0]; s.dm.wall2 = walls[1]; s.dm.wall3 = walls[2]; s.dm.wall4 = walls[3];
        s.dm.floor = Obj("floor", new Vector3(0, 8.5f, 0));
        s.dm.gallCamera = s.gallCamera;
        s.dm.rollCamera = s.rollCamera;

        s.dm.menuPanel = Obj("menuPanel", Vector3.zero);
        foreach (string[] b in new[] { new[] { "btnResume", "onResumeBtnPressed" }, new[] { "btnExit", "onExitBtnPressed" },
            new[] { "btnStat", "onStatBtnPressed" }, new[] { "btnMenu", "onMenuBtnPressed" } })
        {
            // Each menu button is a child of menuPanel whose onBtnPressed calls methodName on
            // demo.
            var ob = Obj(b[0], Vector3.zero, s.dm.menuPanel.transform).AddComponent<onBtnPressed>();
            ob.gm = s.dm;
            ob.methodName = b[1];
        }
        // Deactivating the panel also deactivates its buttons, so GameObject.Find skips them until
        // the panel is shown.
        s.dm.menuPanel.SetActiveRecursively(false);

        sh1.blankSkin = skin; sh1.dice = dice; sh1.dm = s.dm;
        sh1.up = Tex("textures/up"); sh1.down = Tex("textures/down"); sh1.plus2 = Tex("textures/plus2"); sh1.minus2 = Tex("textures/minus2");
        sh2.blankSkin = skin; sh2.dice = dice; sh2.dm = s.dm;
        // The second panel shares the first panel's arrow and plus/minus textures.
        sh2.up = sh1.up; sh2.down = sh1.down; sh2.plus2 = sh1.plus2; sh2.minus2 = sh1.minus2;
        sh3.blankSkin = skin;
        // A 1×1 texture named after its path.
        sh3.fone2 = new Texture2D(1, 1) { name = "textures/fone2" };
        return s;
    }
}
