// The start: plays the engine's and the Android activity's part for the game's scripts. It builds
// the scene, runs the frames and takes input a line at a time from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wraps one built scene and turns text commands into input and frames; Main feeds it standard
/// input until end of input, a quit command or the game quitting, then calls Quit so
/// OnApplicationQuit handlers run.
/// </summary>
public class Host
{
    /// <summary>
    /// Kept so Show can project die and preview positions through the scene's roll and gallery
    /// cameras.
    /// </summary>
    public Scene scene;

    /// <summary>Sets the device up, builds the scene, wakes it and runs frames until it settles.</summary>
    public static Host Start(string dataPath, int seed)
    {
        // The data folder is made absolute and created before the scene is built, so it already
        // exists when scripts wake.
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Directory.CreateDirectory(Application.persistentDataPath);
        // Seeding makes die placement in Dice.addDie, which draws from UnityEngine.Random, repeat
        // for the same seed.
        UnityEngine.Random.seed = seed;
        var host = new Host { scene = Scene.Build() };
        PlayerLoop.Awake();
        // A bare wait runs at least one frame, so active scripts have had Start before the host is
        // handed back, then keeps going while coroutines are unfinished.
        host.Run("wait");
        return host;
    }

    public void Frames(int n)
    {
        // Stops early once a script has requested quit, so no frame runs after quitting.
        for (int i = 0; i < n && !Application.quitRequested; i++) PlayerLoop.Frame();
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false once the game has quit.</summary>
    public bool Run(string line)
    {
        // Repeated spaces collapse; a blank line runs nothing and keeps the loop going.
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        switch (a[0])
        {
            case "tap":
                // Pressed for one frame and released the next, so scripts see a down frame
                // followed by an up frame at the same point.
                Input.SetMouse(F(a[1]), F(a[2]), true); Frames(1);
                Input.SetMouse(F(a[1]), F(a[2]), false); Frames(1);
                break;
            case "down":
            // down and move are the same: the button is held at the new position for one frame.
            case "move": Input.SetMouse(F(a[1]), F(a[2]), true); Frames(1); break;
            case "up": Input.SetMouse(F(a[1]), F(a[2]), false); Frames(1); break;
            // Enum.Parse is case-sensitive and throws on a name that is not a KeyCode member.
            case "key": Input.PressKey(Enum.Parse<KeyCode>(a[1])); Frames(1); break;
            case "tilt": Input.acceleration = new Vector3(F(a[1]), F(a[2]), F(a[3])); Frames(1); break;
            case "send":
                // The words after the object and method names reach the method as one string with
                // inner spaces kept, e.g. "send Main f 2 3" passes "2 3".
                GameObject g = GameObject.Find(a[1]);
                if (g == null) Console.WriteLine("no object " + a[1]);
                else if (a.Length > 3) g.SendMessage(a[2], line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries)[3]);
                else g.SendMessage(a[2]);
                Frames(1);
                break;
            case "type":
                // Everything after "type " (five characters) is typed; a bare "type" types an
                // empty string.
                if (!TouchScreenKeyboard.Type(line.Trim().Length > 5 ? line.Trim().Substring(5) : string.Empty)) Console.WriteLine("no keyboard is open");
                Frames(1);
                break;
            case "screen": Screen.SetResolution(int.Parse(a[1]), int.Parse(a[2]), true); Frames(1); break;
            // With seconds given, frames are ceil(seconds / step): "wait 1" gives 50 frames and
            // "wait 0.03" gives 2. Without, the loop is capped at 30000 frames.
            case "wait":
                if (a.Length > 1) Frames((int)Math.Ceiling(F(a[1]) / PlayerLoop.step));
                else for (int i = 0; i < 30000 && (i == 0 || PlayerLoop.runningCoroutines > 0) && !Application.quitRequested; i++) PlayerLoop.Frame();
                break;
            case "show": Console.Write(Show()); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command " + a[0]); break;
        }
        // False when a script requested quit during this command's frames.
        return !Application.quitRequested;
    }

    /// <summary>
    /// Screen x and y rounded to whole pixels; depth is dropped.
    /// </summary>
    static string Pt(Vector3 p) => Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);

    /// <summary>What the screen shows: mode, table, results, dice, preview die and GUI controls.</summary>
    public string Show()
    {
        var o = new StringWriter();
        o.WriteLine("mode " + demo.mode + " table " + demo.table + " background " + tables.tableList[demo.table].textureName
            + " timeScale " + Time.timeScale + " screen " + Screen.width + "x" + Screen.height);
        o.WriteLine("total '" + guitext.total + "' font " + GameObject.Find("guitext").guiText.font.name);
        // Newlines are escaped so each record stays on one output line.
        o.WriteLine("roll_info '" + guitext2.roll_info.Replace("\n", "\\n") + "'");
        // Only dice of the active table are listed.
        foreach (RollingDie d in Dice.diceList.Values.Where(d => d.tableNum == demo.table))
            o.WriteLine("die " + d.gameObject.name + " " + d.type + " " + d.color + " group " + d.grp + " value " + d.die.getVal
                 + " frozen " + d.frozen + " shader " + d.die.renderer.material.shader.name + " at " + Pt(scene.rollCamera.camera.WorldToScreenPoint(d.gameObject.transform.position)));
        GameObject p = GameObject.Find("galleryDie");
        if (p != null)
            o.WriteLine("preview " + gallery.galleryDie + " at " + Pt(scene.gallCamera.camera.WorldToScreenPoint(p.transform.position))
                + " euler " + p.transform.eulerAngles + " alpha " + p.renderer.material.color.a.ToString("F2", CultureInfo.InvariantCulture));
        foreach (GUI.Control c in GUI.controls)
            o.WriteLine("gui " + c.kind + " '" + c.text.Replace("\n", "\\n") + "' at " + Mathf.RoundToInt(c.rect.x) + "," + Mathf.RoundToInt(Screen.height - c.rect.yMax)
                + " size " + Mathf.RoundToInt(c.rect.width) + "x" + Mathf.RoundToInt(c.rect.height)
                + " center " + Mathf.RoundToInt(c.rect.x + c.rect.width / 2) + "," + Mathf.RoundToInt(Screen.height - c.rect.y - c.rect.height / 2));
        return o.ToString();
    }

    public void Quit() => PlayerLoop.Quit();

    public static void Main(string[] args)
    {
        // Defaults: data folder "persistent" and seed 1.
        Host host = Start(args.Length > 0 ? args[0] : "persistent", args.Length > 1 ? int.Parse(args[1]) : 1);
        string line;
        // Ends on end of input or when Run returns false; "quit" returns false without running a
        // frame.
        while ((line = Console.ReadLine()) != null && host.Run(line)) { }
        host.Quit();
    }
}
