/*
 * Each test runs as a user would, by handing command strings such as "tap x y", "key F10", "send
 * Object Method arg", "down", "move", "up", "wait" and "screen w h" to Game.Do. It then checks the
 * outcome in the game's static fields, in the text Game.Show lists, and in the activity lines
 * written to standard output. Every test starts with Game.Elsewhere, so its body runs in a new
 * load context with fresh statics. The helpers below pull dice, single lines and poses out of that
 * state, and the constants name the taps and messages most tests share.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test a job of ../shared/JOBS.md, run as a user would: taps, keys and the activity's
/// messages on the portrait screen of 720x1280 (origin bottom left).
/// </summary>
public class JobTests
{
    /// <summary>
    /// Coordinates are in the 720x1280 portrait screen with its origin at the bottom left, so y
    /// 1190 is near the top and 99 near the bottom. Settings ends in a space because tests append
    /// the semicolon-separated fields: Settings + "0;1;1;0;1;1" sends "send Main JavaMessage
    /// 0;1;1;0;1;1".
    /// </summary>
    public const string OpenGallery = "send Main JavaMessage dice_select", TapPreview = "tap 406 399",
        TypeD6 = "tap 501 1190", TypeD8 = "tap 640 1190", PanelUp = "tap 634 99", PanelDown = "tap 90 99",
        Roll = "key F10", Settings = "send Main JavaMessage ";

    /// <summary>The dice that show lists: name, face value, frozen, shader, screen point.</summary>
    public static Match[] DiceShown(Game g) =>
        Regex.Matches(g.Show(), @"^die (\S+) (\S+) (\S+) group (\d+) value (-?\d+) frozen (\w+) shader (.+) at (-?\d+),(-?\d+)$", RegexOptions.Multiline).ToArray();

    /// <summary>
    /// Groups 8 and 9 are the x and y of the die's "at x,y" tail. They are joined with a space, so
    /// "tap " + At(die) or "down " + At(die) lands on the die where it is shown.
    /// </summary>
    static string At(Match die) => die.Groups[8].Value + " " + die.Groups[9].Value;

    /// <summary>
    /// First throws when no line starts with the prefix, which fails the test with an
    /// InvalidOperationException rather than a failed assertion.
    /// </summary>
    static string Line(Game g, string start) => g.Show().Split('\n').First(l => l.StartsWith(start));

    /// <summary>
    /// A die's rotation serves as its fingerprint. Arrays of these taken before and after a wait
    /// show whether a roll moved any die.
    /// </summary>
    static Quaternion Pose(string die) => Dice.diceList[die].gameObject.transform.rotation;

    /// <summary>
    /// Reads the private colorSlider field of the gallery component on the object named Main by
    /// reflection. If that field is renamed or retyped, GetValue or the cast throws here.
    /// </summary>
    static System.Collections.Generic.List<GalleryDie> ColourRow() => (System.Collections.Generic.List<GalleryDie>)typeof(gallery)
        .GetField("colorSlider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameObject.Find("Main").GetComponent<gallery>());

    [Fact]
    public void Start_FirstStartThenRestartBringsTheStateBack()
    {
        // In the default context Elsewhere has already run this whole method in a fresh context
        // and returns true, so the test ends here. Inside the fresh context it returns false and
        // the body below runs.
        if (Game.Elsewhere(this)) return;
        // The test makes the data folder itself, so Game neither creates nor deletes it. This lets
        // the folder outlive the first start's Dispose and be handed to the restart.
        string data = Game.NewData();
        Directory.CreateDirectory(data);
        // face1.png and face2.png match the name "face" and the face count 2 in the
        // createCustomDie message below.
        Game.Png(Path.Combine(data, "face1.png"), 40, 40, Color.white);
        Game.Png(Path.Combine(data, "face2.png"), 40, 40, Color.black);
        Game.Png(Path.Combine(data, "wall.png"), 64, 64, Color.blue);
        using (var g = new Game(data))
        {
            // Out holds only what this start wrote, because the Game constructor sent Console
            // output to its own writer.
            Assert.Contains("activity: Launch()", g.Out);
            Assert.Equal(7, tables.tableList.Count);
            Assert.StartsWith("mode 2 table 1 background 1 ", g.Show());
            // Each later step leaves state that the restart checks: the coin and a d6 on table 1,
            // a roll in the history, the background "mine" added while table 1 is shown, and then
            // a move to table 2 with background 5.
            g.Do("send Main createCustomDie H,T;1,0;coin;2;face", TapPreview, OpenGallery, TypeD6, TapPreview, Roll, "wait",
                "send Main addCustomBG mine;" + Path.Combine(data, "wall.png"), "key F3", "tap 224 1225", "send Main setTableBG 5");
            g.Quit();
        }
        // Run invokes the private Restarted in a new load context, so every static starts new and
        // only the data folder carries state over, as with a restarted process. An assertion
        // failing inside is rethrown here with its own exception.
        Game.Run(GetType(), nameof(Restarted), data);
        // Deleted here because neither Game was given ownership of the folder.
        Directory.Delete(data, true);
    }

    /// <summary>
    /// This is not a Fact; it is reached only through Game.Run above.
    /// </summary>
    void Restarted(string data)
    {
        using var g = new Game(data);
        Assert.StartsWith("mode 2 table 2 background 5 ", g.Show());
        // Ordering the types makes the check independent of the order in which diceList enumerates
        // its dice.
        Assert.Equal(new[] { "coin", "d6" }, Dice.diceList.Values.Where(d => d.tableNum == 1).Select(d => d.type).OrderBy(t => t));
        // Both group strings are expected to carry the same default fields after the type.
        Assert.Equal(new[] { "coin;;0;False;False;;;;False", "d6;;0;False;False;;;;False" }, Dice.dGroups.Cast<string>());
        Assert.Equal(new[] { "H", "T" }, Dice.dArray["coin"]);
        // The entry for table 1 keeps the custom background by its name "mine" even though table 2
        // was shown last.
        Assert.Equal("mine", tables.tableList[1].textureName);
        Assert.Contains("tbl1", tables.savedTables.Keys);
        g.Do("send Main JavaMessage open_history");
        // The roll made before quitting is still in the history; the coin's face may be either H
        // or T.
        Assert.Matches(@"openHistory\(.*1coin \[[HT]\]\+?.*1d6 \[\d\]", g.Out);
    }

    [Fact]
    public void Gallery_TypeColourTransparencyAndSpin()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // From roll mode the panel's up button opens the gallery.
        g.Do(PanelUp);
        Assert.Equal(demo.MODE_GALLERY, demo.mode);
        g.Do(TypeD6);
        Assert.Equal("d6-black", gallery.galleryDie);
        // The colour row holds twelve clones of the chosen type.
        Assert.Equal(12, ColourRow().Count);
        Assert.All(ColourRow(), c => Assert.Equal("d6(Clone)", c.gameObject.name));
        // A tap at the left of the colour row picks gold, the first entry of the row.
        g.Do("tap 83 992");
        Assert.Equal("d6-gold", gallery.galleryDie);
        // Taps at x 5, at the very edge of the type row and then of the colour row, must change
        // nothing and log no error.
        g.Do("tap 5 1190", "tap 5 992");
        Assert.Equal("d6-gold", gallery.galleryDie);
        Assert.Empty(Debug.errors);
        Assert.DoesNotContain("VerticalSlider", g.Show());
        g.Do("tap 501 992", "tap 34 400");
        // After picking red and tapping at 34,400, the preview's pose and transparency are fixed
        // values.
        Assert.Contains("preview d6-red at 406,399 euler (270.0, 295.0, 0.0) alpha 0.13", g.Show());
        // An upward drag of 60 pixels over the screen must turn the preview, so its preview line
        // differs after each drag.
        g.Do("down 600 200", "move 600 260", "up 600 260");
        string first = Line(g, "preview");
        g.Do("down 600 200", "move 600 260", "up 600 260");
        Assert.NotEqual(first, Line(g, "preview"));
    }

    [Fact]
    public void AddDice_AsManyAsShownUpToTwenty()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The count starts at 1, and the two ups make it 3. The tap at 99,99, just beside
        // PanelDown, brings it back to 2, as the label shows.
        g.Do(OpenGallery, TypeD8, PanelUp, PanelUp, "tap 99 99");
        Assert.Contains("gui Label '2'", g.Show());
        g.Do(TapPreview);
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        Assert.Equal(new[] { "d8", "d8" }, Dice.diceList.Values.Select(d => d.type));
        g.Do(OpenGallery);
        // With 2 dice already on the table, 25 ups stop at 18, since 2 + 18 = 20 is the most a
        // table takes.
        for (int i = 0; i < 25; i++) g.Do(PanelUp);
        Assert.Contains("gui Label '18'", g.Show());
        g.Do(TapPreview, OpenGallery);
        // With the table full, reopening the gallery sets the count to 0, so the next tap on the
        // preview adds nothing.
        Assert.Equal(0, guitext3.diceNum);
        g.Do(TapPreview);
        Assert.Equal(20, Dice.diceList.Count);
        Assert.All(Dice.diceList.Values, d => Assert.Equal(0, d.grp));
    }

    [Fact]
    public void Roll_DoubleTapShakeAndKeysRollToATotal()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // Two d6 are added, then the waits let them come to rest before poses are taken.
        g.Do(OpenGallery, TypeD6, PanelUp, TapPreview, "wait", "wait 1");
        var before = Dice.diceList.Keys.Select(Pose).ToArray();
        // One tap in the middle of the screen must not roll; two quick taps must.
        g.Do("tap 360 640", "wait");
        Assert.Equal(before, Dice.diceList.Keys.Select(Pose));
        g.Do("tap 360 640", "tap 360 640", "wait");
        Assert.NotEqual(before, Dice.diceList.Keys.Select(Pose));
        Match[] dice = DiceShown(g);
        int a = int.Parse(dice[0].Groups[5].Value), b = int.Parse(dice[1].Groups[5].Value);
        // The \\n in these strings is a backslash followed by n, as the listing writes line breaks
        // inside quoted values. With a=3 and b=5, for example, the listing must contain total '8'
        // and roll_info '2d6 [3,5]=8\n'.
        Assert.Contains($"total '{a + b}'", g.Show());
        Assert.Contains($"roll_info '2d6 [{a},{b}]={a + b}\\n'", g.Show());
        g.Do("send Main JavaMessage open_history");
        Assert.Contains($"2d6 [{a},{b}]={a + b}\\n##{a + b}##", g.Out);
        // The four other ways to roll: a tilt, F10, F11, and a settings message followed by a
        // single tap in the middle. The poses are taken after the trigger, so only the wait that
        // follows has to change them, and afterwards every die must show a face above zero.
        foreach (string roll in new[] { "tilt 1 1 0", "key F10", "key F11", Settings + "0;1;1;0;1;1;1;1;5;1;1;1;0" })
        {
            if (roll.StartsWith("send")) g.Do(roll, "tap 360 640");
            else g.Do(roll);
            before = Dice.diceList.Keys.Select(Pose).ToArray();
            g.Do("wait");
            Assert.NotEqual(before, Dice.diceList.Keys.Select(Pose));
            Assert.True(Dice.diceList.Values.All(d => d.die.getVal > 0));
        }
    }

    [Fact]
    public void RollRules_SetInThePanelGoWithTheDiceAddedUnderThem()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // Rules are set in the panel between the two menu_pressed messages, then two d6 are added
        // under them. The first group's string records those rules.
        g.Do(OpenGallery, TypeD6, "send Main JavaMessage menu_pressed", "tap 225 714", "tap 600 432", "tap 600 339", "tap 600 339",
            "send Main JavaMessage menu_pressed", PanelUp, TapPreview, "wait");
        Assert.Equal("d6;1;+2;True;False;;;;False", Dice.dGroups[0]);
        g.Do(OpenGallery, "send Main JavaMessage menu_pressed", "tap 225 714", "tap 600 508", "tap 600 508", "tap 600 508",
            "tap 450 432", "tap 450 339", "tap 450 339", "send Main JavaMessage menu_pressed", TapPreview, "wait", Roll, "wait");
        Assert.Equal("d6;;0;False;False;;;3;False", Dice.dGroups[1]);
        string info = Line(g, "roll_info");
        // The pattern accepts any digits, commas and # in the first bracket and one digit with an
        // optional $ in the second, with a result of 0 or 1. The check therefore holds whatever
        // the dice show.
        Assert.Matches(@"^roll_info '1d6 \[[0-9#,]+\]\+2=\d+\\n1d6 \[\d\$?\]=[01]\\n'$", info);
    }

    [Fact]
    public void RollResults_DiceAddedWhileTheyAreWorkedOutAreCountedToo()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The d8 is added only 0.3 seconds after the d6, while those are still being worked out,
        // and the roll that follows must report all three dice.
        g.Do(OpenGallery, TypeD6, PanelUp, TapPreview, "wait 0.3", OpenGallery, TypeD8, TapPreview, Roll, "wait");
        Assert.Empty(Debug.errors);
        int[] v = DiceShown(g).Select(d => int.Parse(d.Groups[5].Value)).ToArray();
        // The expected line assumes Show lists the dice in the order they were added: both d6
        // first, then the d8.
        Assert.Equal($"roll_info '2d6 [{v[0]},{v[1]}]={v[0] + v[1]}\\n1d8 [{v[2]}]={v[2]}\\n'", Line(g, "roll_info"));
        Assert.Contains($"total '{v.Sum()}'", g.Show());
    }

    [Fact]
    public void TapADie_KicksItAndWorksTheResultsOut()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        g.Do(OpenGallery, TapPreview, "wait");
        Match die = DiceShown(g)[0];
        Quaternion before = Pose(die.Groups[1].Value);
        // Setting the total to a value no roll gives proves that the tap worked the total out
        // again rather than leaving the old one.
        guitext.total = "x";
        g.Do("tap " + At(die), "wait");
        Assert.NotEqual(before, Pose(die.Groups[1].Value));
        Assert.Equal("total '" + DiceShown(g)[0].Groups[5].Value + "' font hollow", Line(g, "total"));
    }

    [Fact]
    public void Freeze_ByTapAndLongPressKeepsTheValueUntilTurnedOff()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // Compared with the message that ends this test, only the fourth field differs, and that
        // last message unfreezes every die.
        g.Do(OpenGallery, TypeD6, PanelUp, TapPreview, "wait", Settings + "0;1;1;1;1;1");
        Match[] dice = DiceShown(g);
        // A tap freezes the first die; holding the second for 1.1 seconds freezes it too.
        g.Do("tap " + At(dice[0]), "down " + At(dice[1]), "wait 1.1", "up " + At(dice[1]));
        Assert.All(DiceShown(g), d => Assert.Equal("True", d.Groups[6].Value));
        // A frozen die is drawn with alpha 0.3 in its own copy of the material.
        Assert.Equal(0.3f, Dice.diceList[dice[0].Groups[1].Value].die.renderer.material.color.a);
        Quaternion before = Pose(dice[0].Groups[1].Value);
        g.Do(Roll, "wait");
        // The roll leaves the frozen die's pose exactly as it was.
        Assert.Equal(before, Pose(dice[0].Groups[1].Value));
        g.Do("tap " + At(dice[0]));
        Assert.Equal("False", DiceShown(g)[0].Groups[6].Value);
        g.Do(Settings + "0;1;1;0;1;1");
        Assert.All(DiceShown(g), d => Assert.Equal("False", d.Groups[6].Value));
    }

    [Fact]
    public void Drag_MovesADieAcrossTheTable()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        g.Do(OpenGallery, TapPreview, "wait");
        Match die = DiceShown(g)[0];
        // After the drag the die is shown exactly at the point of release, whatever path the
        // finger took on the way.
        g.Do("down " + At(die), "move 300 500", "move 200 300", "up 200 300");
        Assert.Equal("200 300", At(DiceShown(g)[0]));
    }

    [Fact]
    public void Remove_OneByTapAllByButtonAndBack()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // One die plus two ups puts three dice on the table; the panel's down button then enters
        // remove mode, which stops game time.
        g.Do(OpenGallery, PanelUp, PanelUp, TapPreview, "wait", PanelDown);
        Assert.Equal(demo.MODE_REMOVE, demo.mode);
        Assert.Equal(0, Time.timeScale);
        Match[] dice = DiceShown(g);
        Assert.All(dice, d => Assert.Equal("Self-Illumin/VertexLit", d.Groups[7].Value));
        // A tap removes only the die under it, leaving two.
        g.Do("tap " + At(dice[0]));
        Assert.Equal(2, DiceShown(g).Length);
        g.Do("tap 626 94");
        Assert.Empty(DiceShown(g));
        g.Do("tap 94 94");
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Tables_SwipeAndPageSelectorsKeepEachTablesDice()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // A leftward swipe of 160 pixels moves to table 2, which has no dice.
        g.Do(OpenGallery, TapPreview, "wait", "down 600 400", "move 500 400", "up 440 400");
        Assert.Equal(2, demo.table);
        Assert.Empty(DiceShown(g));
        // A rightward swipe returns to table 1, whose die is still shown there.
        g.Do("down 100 400", "move 200 400", "up 260 400");
        Assert.Equal(1, demo.table);
        Assert.Single(DiceShown(g));
        g.Do("tap 282 1225");
        Assert.StartsWith("mode 2 table 3 background 3 ", g.Show());
        // Three rightward swipes from table 3 go 3 to 2 to 1 to 7, so table numbers wrap around.
        // The leftward swipe after them wraps from 7 back to 1.
        g.Do("down 100 400", "up 300 400", "down 100 400", "up 300 400", "down 100 400", "up 300 400");
        Assert.Equal(7, demo.table);
        g.Do("down 600 400", "up 400 400");
        Assert.Equal(1, demo.table);
        Assert.True(Dice.diceList.Values.Single().gameObject.active);
        g.Do("tap 150 500", OpenGallery, TapPreview);
        // The die added after the return joins the one table 1 already had.
        Assert.Equal((1, 2), (demo.table, DiceShown(g).Length));
    }

    [Fact]
    public void Backgrounds_FromSettingsMessageAndPicture()
    {
        if (Game.Elsewhere(this)) return;
        // German culture writes decimals with a comma, so this runs the game under a culture that
        // differs from the invariant one. Game.Run restores the previous culture when the run
        // ends.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        using var g = new Game();
        // The seventh settings field picks background 4.
        g.Do(Settings + "0;1;1;0;1;1;4");
        Assert.StartsWith("mode 2 table 1 background 4 ", g.Show());
        g.Do("send Main setTableBG 23");
        Assert.Equal(new Color(0.86f, 0.86f, 0), GameObject.Find("Plane").renderer.material.color);
        string picture = Path.Combine(Application.persistentDataPath, "big.png");
        Game.Png(picture, 1024, 600, Color.blue);
        g.Do("send Main addCustomBG mine;" + picture);
        Assert.StartsWith("mode 2 table 1 background mine ", g.Show());
        var t = (Texture2D)GameObject.Find("Plane").renderer.material.mainTexture;
        // The 1024x600 picture is kept at half size on each side, 512x300, and compressed.
        Assert.Equal((512, 300, TextureFormat.DXT5), (t.width, t.height, t.format));
    }

    [Fact]
    public void SavedTables_SaveLoadDeleteByNameAndKeys()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The save/load panel is opened, the name "mine" is typed into it, and the table is saved
        // under that name.
        g.Do(OpenGallery, TypeD6, TapPreview, "wait", "send Main JavaMessage saveloadtable_pressed", "tap 394 845", "type mine", "tap 150 187");
        Assert.Equal(new[] { "d6,black,0", "1" }, tables.savedTables["mine"]);
        // The background is changed and the saved table is loaded; the load must bring back both
        // the die and the texture name "1".
        g.Do("send Main setTableBG 4", "tap 338 187");
        Assert.Equal("d6", DiceShown(g).Single().Groups[2].Value);
        Assert.Equal("1", tables.tableList[1].textureName);
        g.Do("tap 525 187");
        Assert.Empty(tables.savedTables);
        // F3 and F5 save and restore by key. A die added after F3 is gone after F5, leaving the
        // single d6.
        g.Do("key F3", "send Main JavaMessage escape_pressed", OpenGallery, TapPreview, "key F5");
        Assert.Equal("d6", DiceShown(g).Single().Groups[2].Value);
    }

    [Fact]
    public void CustomDice_BuiltShownRolledAndDeleted()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        Game.Png(Path.Combine(Application.persistentDataPath, "pic1.png"), 40, 40, Color.white);
        // The message names four faces with values 1 to 4, the type name "cust", the count 4 and
        // the picture name "pic". The file pic1.png written just above matches it.
        g.Do("send Main createCustomDie one,two,three,four;1,2,3,4;cust;4;pic");
        Assert.Equal("cust-white", gallery.galleryDie);
        Material gold = ColourRow()[0].gameObject.renderer.material, white = GameObject.Find("galleryDie").renderer.material;
        // The all-white picture shows up at the same pixel both in the main texture of the gold
        // die in the colour row and in _Texture2 of the gallery die.
        Assert.Equal(Color.white, ((Texture2D)gold.mainTexture).GetPixel(176, 35));
        Assert.Equal(Color.white, ((Texture2D)white.GetTexture("_Texture2")).GetPixel(176, 35));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "pic_NM.png")));
        g.Do(TapPreview, Roll, "wait");
        Assert.Matches(@"^roll_info '1cust \[(one|two|three|four)\]=[1-4]\\n'$", Line(g, "roll_info"));
        // The long press only asks the activity to delete the type; the type goes away when the
        // activity answers with deleteCustomDiceType.
        g.Do(OpenGallery, "tap 700 871", "down 466 1160", "wait 1.1", "up 466 1160");
        Assert.Contains("activity: deleteCustomDice(cust)", g.Out);
        g.Do("send Main deleteCustomDiceType cust");
        Assert.False(Dice2.dList.ContainsKey("cust"));
        Assert.Empty(Dice.diceList);
        // F7 deletes a custom type without asking the activity, and the gallery falls back to
        // d6-red.
        g.Do("send Main createCustomDie H,T;1,0;cust;2;pic", TapPreview, "key F7");
        Assert.False(Dice2.dList.ContainsKey("cust"));
        Assert.Equal("d6-red", gallery.galleryDie);
    }

    [Fact]
    public void Settings_FieldsTakeEffectAndANonNumberIsRefused()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // With these settings gravity becomes (0, -100, 0), the listed flags are all off, and the
        // die is scaled to 4.
        g.Do(OpenGallery, TapPreview, Settings + "0;0;0;0;0;2;3;0;10;1;1;0;0;0;0;0;1");
        Assert.Equal(new Vector3(0, -100, 0), Physics.gravity);
        Assert.False(demo.useVibration || demo.useSound || demo.useShake || demo.showTotal || demo.useNarrowScreen);
        Assert.Equal(4f, Dice.diceList.Values.Single().gameObject.transform.localScale.x);
        g.Do(Roll, "wait");
        Assert.StartsWith("mode 2 table 1 background 3 ", g.Show());
        // With the total turned off, both the total and roll_info are empty after a roll.
        Assert.Contains("total '' font hollow\nroll_info ''", g.Show());
        // A non-number field is refused with a FormatException logged to Debug.errors. The test
        // does not call Quit, which would assert that no errors were logged.
        g.Do(Settings + "0;1;x;0;1;1");
        Assert.Contains(Debug.errors, e => e.Contains("FormatException"));
    }

    [Fact]
    public void History_SentToTheActivityAndCleared()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        g.Do(OpenGallery, TapPreview, "wait", Settings + "0;1;1;0;1;1;1;1;5;1;1;1;1;0;1;1", Roll, "wait", "tap 64 1222");
        // History arrives as entries each holding a roll line, the total between ## marks, and a
        // time stamp. One entry carries a 12-hour time and the other a date.
        Assert.Matches(@"activity: openHistory\(;1d4 \[\d\]=\d\\n##\d##\d\d:\d\d:\d\d [AP]M;1d4 \[\d\]=\d\\n##\d##\d\d/\d\d/\d{4} ", g.Out);
        g.Do("send Main JavaMessage clear_history", "send Main JavaMessage open_history");
        Assert.EndsWith("activity: openHistory()\n", g.Out);
    }

    [Fact]
    public void Pause_ButtonAndKeyStopAndRestartGameTime()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The button at 594,1222 and the F12 key both toggle game time between 0 and 1.
        g.Do("tap 594 1222");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("gui Box 'textures/pause'", g.Show());
        g.Do("tap 594 1222");
        Assert.Equal(1, Time.timeScale);
        g.Do("key F12");
        Assert.Equal(0, Time.timeScale);
        g.Do("key F12");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Menu_ButtonMessageAndPanel()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The menu button and the menu_pressed message must each ask the activity to open its menu
        // once.
        g.Do("tap 666 1222", "send Main JavaMessage menu_pressed");
        Assert.Equal(2, Regex.Matches(g.Out, "activity: openMenu").Count);
        g.Do("key F6");
        Assert.Equal(0, Time.timeScale);
        g.Do("send btnResume OnClick");
        Assert.Equal(1, Time.timeScale);
        // Resuming removes the in-game menu's buttons from the scene.
        Assert.Null(GameObject.Find("btnResume"));
        g.Do("key F6", "send btnStat OnClick", "key F6", "send btnMenu OnClick");
        Assert.EndsWith("activity: openHistory()\nactivity: openMenu()\n", g.Out);
        g.Do("key F6", "send btnExit OnClick");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Theme_F2AndSettingsSwitchTexturesAndFont()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        g.Do("key F2");
        // F2 switches to the regular font and to textures ending in _s. The settings message sends
        // both back to hollow and _l.
        Assert.Contains("font regular", g.Show());
        Assert.Contains("gui Button 'textures/settings_s'", g.Show());
        g.Do(Settings + "0;1;1;0;1;1;0;1;5;1;1");
        Assert.Contains("font hollow", g.Show());
        Assert.Contains("gui Button 'textures/history_l'", g.Show());
    }

    [Fact]
    public void SliderPanel_DragKeysAndMessages()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // A 400-pixel upward drag opens the panel fully. Escape then brings it to its middle
        // position, and a downward drag closes it.
        g.Do("down 360 200", "move 360 600", "up 360 600", "wait");
        Assert.Equal(shtorka3.endPosition, shtorka3.boxPos);
        g.Do("send Main JavaMessage escape_pressed");
        Assert.Equal(shtorka3.midPosition, shtorka3.boxPos);
        g.Do("down 360 200", "move 360 100", "up 360 100", "wait");
        Assert.Equal(shtorka3.startPosition, shtorka3.boxPos);
        g.Do("send Main JavaMessage saveloadtable_pressed");
        Assert.Equal(shtorka3.endPosition, shtorka3.boxPos);
        g.Do(OpenGallery, "send Main JavaMessage menu_pressed");
        Assert.Equal(shtorka3.midPosition, shtorka3.boxPos);
        // The position is set 20 pixels off the middle position directly; Return and a wait must
        // snap it back.
        shtorka3.boxPos = shtorka3.midPosition + 20;
        g.Do("key Return", "wait");
        Assert.Equal(shtorka3.midPosition, shtorka3.boxPos);
    }

    [Fact]
    public void Orientation_TurningSwitchesLayoutsAndPanels()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        GameObject main = GameObject.Find("Main");
        // In the landscape size, portrait mode is off and shtorka2 replaces shtorka1.
        g.Do("screen 1280 720", "wait");
        Assert.False(demo.p_mode);
        Assert.True(main.GetComponent<shtorka2>().enabled && !main.GetComponent<shtorka1>().enabled);
        Assert.Contains("gui Button 'textures/up' at 1038,84", g.Show());
        g.Do(Settings + "0;1;1;0;1;1;1;1;5;1;1;1;1;1;1", "send Main setAds 72");
        // With these settings and 72 for ads, the side walls take these exact x positions.
        Assert.Equal((8.1f, -5.5f), (GameObject.Find("wall1").transform.localPosition.x, GameObject.Find("wall3").transform.localPosition.x));
        g.Do("send Main setAds 0");
        // With 1 in the last field the screen goes back to 720x1280 and the portrait panel
        // returns. With 2 in that field the screen stays at that size.
        g.Do(Settings + "0;1;1;0;1;1;1;1;5;1;1;1;1;1;1;1;5;1", "wait");
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
        Assert.True(demo.p_mode && main.GetComponent<shtorka1>().enabled && !main.GetComponent<shtorka2>().enabled);
        Assert.Contains("gui Button 'textures/up' at 581,46", g.Show());
        g.Do(Settings + "0;1;1;0;1;1;1;1;5;1;1;1;1;1;1;1;5;2", "wait");
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
    }

    [Fact]
    public void OtherMessages_CameraAdsAndEscape()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        g.Do("send Main JavaMessage menu1");
        // Each menu1 message toggles Camera2 on and off.
        Assert.True(GameObject.Find("Camera2").camera.enabled);
        g.Do("send Main JavaMessage menu1");
        Assert.False(GameObject.Find("Camera2").camera.enabled);
        g.Do("send Main setAds 100");
        Assert.Equal((100, 260), (shtorka3.startPosition, shtorka3.midPosition));
        // The 100 pixels of 1280 are mapped onto a span of 30.72 starting at -15.36: -15.36 +
        // 30.72 * 100 / 1280 = -12.96, checked to 3 decimals.
        Assert.Equal(-15.36f + 30.72f * 100 / 1280, GameObject.Find("wall1").transform.position.z, 3);
        g.Do(OpenGallery, "send Main JavaMessage escape_pressed");
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        // "tap 90 200" is the down button's x at a higher y. Whatever it does, escape must leave
        // roll mode.
        g.Do(PanelDown.Replace("99", "200"), "send Main JavaMessage escape_pressed");
        Assert.Equal(demo.MODE_ROLL, demo.mode);
    }

    [Fact]
    public void HighlightSuccesses_LightTheTopFacesForTwoSeconds()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The last settings field, 3, turns on highlighting of faces above it.
        g.Do(OpenGallery, TypeD6, TapPreview, "wait", Settings + "0;1;1;0;1;1;1;1;5;1;1;1;1;3");
        for (int i = 0; i < 4; i++)
        {
            g.Do(Roll);
            while (guitext.total == string.Empty) g.host.Frames(1);
            g.host.Frames(1);
            Match d = DiceShown(g).Single();
            // A value of 4 or more is lit with Self-Illumin/VertexLit; a lower value keeps Bumped
            // Diffuse.
            Assert.Equal(int.Parse(d.Groups[5].Value) >= 4 ? "Self-Illumin/VertexLit" : "Bumped Diffuse", d.Groups[7].Value);
            g.Do("wait");
            Assert.Equal("Bumped Diffuse", DiceShown(g).Single().Groups[7].Value);
        }
    }
}
