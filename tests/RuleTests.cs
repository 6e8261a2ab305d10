/*
 * Checks the dice program's rules against live scene objects: how each die's face reader turns a
 * rest pose into a face, how a group's settings string shapes the result line and total, how dice,
 * groups and types survive a restart, how tables and saved-table strings merge, and how face
 * pictures become an atlas and normal map. Most tests build a Game and return at once when
 * Game.Elsewhere reports true. The Results helper places d6 dice on fixed poses, so the first
 * faces of a roll are known while later rerolls stay random and are matched by pattern.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData(typeof(Die_d2), 0, 180, 2)]
    [InlineData(typeof(Die_d4), 54.7f, 180, 1)]
    [InlineData(typeof(Die_d4), 0, 305.3f, 2)]
    [InlineData(typeof(Die_d6), 0, 90, 2)]
    [InlineData(typeof(Die_d6), 270, 180, 4)]
    [InlineData(typeof(Die_d8), 324.7f, 45, 8)]
    [InlineData(typeof(Die_d10), 46.6f, 359, 10)]
    [InlineData(typeof(Die_d10), 313.4f, 180, 9)]
    [InlineData(typeof(Die_d12), 63.4f, 0, 4)]
    [InlineData(typeof(Die_d12), 0, 180, 12)]
    [InlineData(typeof(Die_d20), 35.3f, 135, 1)]
    public void FaceReaders_AKnownPoseGivesItsFaceATiltedOneNone(System.Type reader, float x, float z, int face)
    {
        // The reader type is built through its parameterless constructor; each InlineData row
        // gives a reader, an x and z angle, and the face that pose shows.
        var die = (Die)System.Activator.CreateInstance(reader);
        // The y angle stays 123 in all three calls, so a turn about the vertical axis must not
        // change the face read.
        Assert.Equal(face, die.dieVal(new Vector3(x, 123, z), 100));
        // A 15 degree tilt about x, then about z, must give -1, so a reader accepts only poses
        // close to its listed one.
        Assert.Equal(-1, die.dieVal(new Vector3(x + 15, 123, z), 100));
        Assert.Equal(-1, die.dieVal(new Vector3(x, 123, z + 15), 100));
    }

    /// <summary>
    /// Euler angles that leave a d6 showing each face; face 3's pose also carries a y turn of 40.
    /// </summary>
    static readonly Dictionary<int, Vector3> d6Poses = new Dictionary<int, Vector3> {
        { 1, new Vector3(0, 0, 0) }, { 2, new Vector3(0, 0, 90) }, { 3, new Vector3(90, 40, 0) },
        { 4, new Vector3(270, 0, 0) }, { 5, new Vector3(0, 0, 270) }, { 6, new Vector3(0, 0, 180) } };

    /// <summary>d6 dice of one group at rest on the given faces, then demo's Results.</summary>
    static string Results(Game g, string group, params int[] faces)
    {
        Dice.dGroups.Add(group);
        GameObject main = GameObject.Find("Main");
        // One "d6,red,0" entry per requested face, joined by '|', all on table 1; the face numbers
        // only choose the poses below.
        main.GetComponent<Dice>().setDiceOnTable(1, string.Join("|", faces.Select(f => "d6,red,0")));
        int i = 0;
        // Relies on diceList.Values listing the new dice in the same order as faces.
        foreach (RollingDie d in Dice.diceList.Values) d.gameObject.transform.eulerAngles = d6Poses[faces[i++]];
        main.GetComponent<demo>().StartCoroutine("Results");
        g.Do("wait");
        return guitext2.roll_info;
    }

    /// <summary>
    /// Fields of the group string, as these rows use them: 2 is the bonus, 5 drops the lowest, 6
    /// keeps the highest, 7 is a target. With target 4 and faces 2,5,6, the 5 and 6 get '$' and the
    /// total is the count, 2.
    /// </summary>
    [Theory]
    [InlineData("d6;;0;False;False;1;;;False", new[] { 2, 5, 6 }, "3d6L1 [(2),5,6]=11\n")]
    [InlineData("d6;;0;False;False;1;;;False", new[] { 3, 3, 5 }, "3d6L1 [(3),3,5]=8\n")]
    [InlineData("d6;;0;False;False;;1;;False", new[] { 2, 5, 6 }, "3d6H1 [2,5,(6)]=6\n")]
    [InlineData("d6;;0;False;False;;;4;False", new[] { 2, 5, 6 }, "3d6 [2,5$,6$]=2\n")]
    [InlineData("d6;;+2;False;False;;;;False", new[] { 2, 3 }, "2d6 [2,3]+2=7\n")]
    [InlineData("d6;;-1;False;False;;;;False", new[] { 4 }, "1d6 [4]-1=3\n")]
    public void Results_DropKeepTargetAndBonus(string group, int[] faces, string expected)
    {
        if (Game.Elsewhere(this, nameof(Results_DropKeepTargetAndBonus), group, faces, expected)) return;
        using var g = new Game();
        Assert.Equal(expected, Results(g, group, faces));
        // The total shown elsewhere must equal the number after '=' in the result line, sign
        // included.
        Assert.Equal(Regex.Match(expected, @"=(-?\d+)\n").Groups[1].Value, guitext.total);
    }

    [Theory]
    [InlineData("d6;;0;True;False;;;;False", @"^1d6 \[6#(,6#)*,([1-5])\]=(\d+)\n$", 0)]
    [InlineData("d6;;0;False;True;;;;False", @"^1d6 \[6\*(,6-1\*)*,([1-5])-1\]=(\d+)\n$", 1)]
    public void Results_ExplodingAndPenetratingRollAgainOnTheHighestFace(string group, string pattern, int penalty)
    {
        if (Game.Elsewhere(this, nameof(Results_ExplodingAndPenetratingRollAgainOnTheHighestFace), group, pattern, penalty)) return;
        using var g = new Game();
        // A single die starts on 6, the highest face, so it must roll again; the later faces are
        // random.
        Match m = Regex.Match(Results(g, group, 6), pattern);
        Assert.True(m.Success, guitext2.roll_info);
        // Group 1 records each extra 6 after the first, so extra counts every 6 rolled. For
        // penetrating "6*,6-1*,3-1": extra is 2, and 6+6+3-1*2 gives 13.
        int extra = m.Groups[1].Captures.Count + 1;
        Assert.Equal(6 + 6 * (extra - 1) + int.Parse(m.Groups[2].Value) - penalty * extra, int.Parse(m.Groups[3].Value));
    }

    [Fact]
    public void Results_RerollOnesAndBlindDraw()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The 1 is marked R and left out; the total is the reroll plus the 4.
        Match m = Regex.Match(Results(g, "d6;;0;False;False;;;;True", 1, 4), @"^2d6 \[1R,([1-6]),4\]=(\d+)\n$");
        Assert.True(m.Success, guitext2.roll_info);
        Assert.Equal(int.Parse(m.Groups[1].Value) + 4, int.Parse(m.Groups[2].Value));
        // Keys are copied first because removeDie changes diceList while it is walked; clearing
        // groups too lets the next Results see only its own dice.
        foreach (string name in Dice.diceList.Keys.ToList()) GameObject.Find("Main").GetComponent<Dice>().removeDie(name);
        Dice.dGroups.Clear();
        // Field 1 set to 2 on five dice: after F10 the line lists only two dice, and no die may be
        // sleeping.
        Results(g, "d6;2;0;False;False;;;;False", 1, 1, 1, 1, 1);
        g.Do("key F10", "wait");
        Assert.Matches(@"^2d6 \[\d,\d\]=\d+\n$", guitext2.roll_info);
        Assert.All(Dice.diceList.Values, d => Assert.False(d.sleeping));
    }

    [Fact]
    public void DiceStrings_RoundTripAcrossARestart()
    {
        if (Game.Elsewhere(this)) return;
        string data = Game.NewData();
        Directory.CreateDirectory(data);
        Game.Png(Path.Combine(data, "f1.png"), 20, 20, Color.white);
        var saved = new string[3];
        using (var g = new Game(data))
        {
            var dice = GameObject.Find("Main").GetComponent<Dice>();
            // A four-sided type whose values include -4, using the white face picture written
            // above.
            dice.addNewDiceType("cust", 4, "a,b,c,d", "1,2,3,-4", "f");
            // These settings stay set between the two addDie calls, so both groups carry the blind
            // draw 2 and bonus -3, and only the second gets reroll ones and table 3.
            shtorka1.BlindDraw = 2;
            shtorka1.bonusMod = -3;
            dice.addDie("cust-red");
            demo.table = 3;
            shtorka1.toggleBoolRerollOnes = true;
            dice.addDie("d20-gold");
            Assert.Equal(new[] { "cust;2;-3;False;False;;;;False", "d20;2;-3;False;False;;;;True" }, Dice.dGroups.Cast<string>());
            saved = new[] { dice.getCurrentTables(), dice.getDiceGroups(), dice.getDiceTypes() };
            // Each table entry reads table, type, colour, group index.
            Assert.Equal("1,cust,red,0|3,d20,gold,1", saved[0]);
            g.Quit();
        }
        // Reloaded starts a Game on the same data folder and must read back the same three
        // strings.
        Game.Run(GetType(), nameof(Reloaded), data, saved);
        Directory.Delete(data, true);
    }

    void Reloaded(string data, string[] saved)
    {
        using var g = new Game(data);
        var dice = GameObject.Find("Main").GetComponent<Dice>();
        Assert.Equal(saved, new[] { dice.getCurrentTables(), dice.getDiceGroups(), dice.getDiceTypes() });
        // The custom type's values, the negative one included, must come back from the saved type
        // string.
        Assert.Equal(new[] { 1, 2, 3, -4 }, Dice.dValues["cust"]);
    }

    [Fact]
    public void Tables_StateStringsAndSavedTables()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        tables tbl = GameObject.Find("Main").GetComponent<demo>().tbl;
        g.Do("send Main setTableBG 25");
        // Seven tables start as "n;n;n"; the sent command changed only the third field of table 1.
        Assert.Equal("1;1;25|2;2;2|3;3;3|4;4;4|5;5;5|6;6;6|7;7;7", tbl.getTablesState());
        // Loading replaces table 2 and appends table 9, keeping the others.
        tbl.loadTablesState("2;two;21|9;nine;1");
        Assert.Equal("1;1;25|2;two;21|3;3;3|4;4;4|5;5;5|6;6;6|7;7;7|9;nine;1", tbl.getTablesState());
        // Of four '@' entries, "broken" and "c#x#2" are dropped, while "b##1" with an empty dice
        // part is kept.
        tbl.loadSavedTables("a#d6,red,0#3@b##1@broken@c#x#2");
        Assert.Equal("a#d6,red,0#3@b##1", tbl.getSavedTables());
        var fresh = new tables();
        // Only the "mine" entry of the two loaded is kept.
        fresh.loadBGs("1;/elsewhere.png|mine;/mine.png");
        Assert.Equal("mine;/mine.png", fresh.getBGs());
    }

    [Fact]
    public void FaceLoader_AtlasNormalMapAndScaling()
    {
        string data = Game.NewData();
        // The folder is made and set as persistentDataPath; the made files at 156 land in it.
        Directory.CreateDirectory(Application.persistentDataPath = data);
        Game.Png(Path.Combine(data, "c1.png"), 30, 30, new Color(1, 0, 0, 1));
        Game.Png(Path.Combine(data, "c2.png"), 30, 30, new Color(0, 1, 0, 1));
        var fl = new newfaceloader();
        // Only c1 and c2 exist, so asking for 7 faces reports "false".
        Assert.Equal("false", fl.createTexture("c", 6 + 1)[0]);
        string[] made = fl.createTexture("c", 2);
        Assert.Equal(new[] { "ok", Path.Combine(data, "c_black.png"), Path.Combine(data, "c_NM.png") }, made);
        Texture2D atlas = Game.Picture(made[1]), normals = Game.Picture(made[2]);
        Assert.Equal((256, 256), (atlas.width, atlas.height));
        // The centre of face 1 is red and face 2 green; a corner stays transparent.
        Assert.Equal(new Color(1, 0, 0, 1), atlas.GetPixel(27 + 46, 136 + 46));
        Assert.Equal(new Color(0, 1, 0, 1), atlas.GetPixel(132 + 46, 31 + 46));
        Assert.Equal(0, atlas.GetPixel(5, 5).a);
        // A face centre has red channel 128 in the normal map, and near its edge it does not.
        Assert.Equal(128, Mathf.RoundToInt(normals.GetPixel(27 + 46, 136 + 46).r * 255));
        Assert.NotEqual(128, Mathf.RoundToInt(normals.GetPixel(26, 136 + 46).r * 255));
        // In these three cases addCustomBG rewrites the picture in place with the long side cut to
        // 512 and the aspect kept; 200 by 100 is left as is.
        foreach (var (w, h, sw, sh) in new[] { (1024, 768, 512, 384), (300, 600, 256, 512), (200, 100, 200, 100) })
        {
            string picture = Path.Combine(data, "bg.png");
            Game.Png(picture, w, h, Color.blue);
            fl.addCustomBG("bg", picture);
            Texture2D t = Game.Picture(picture);
            Assert.Equal((sw, sh), (t.width, t.height));
            Assert.Equal(Color.blue, t.GetPixel(sw / 2, sh / 2));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void SliderPanel_SnapsToTheStopOfItsBandAndDirection()
    {
        if (Game.Elsewhere(this)) return;
        using var g = new Game();
        // The private static direction flag is set through reflection, as no public member sets
        // it.
        FieldInfo expand = typeof(shtorka3).GetField("expand", BindingFlags.NonPublic | BindingFlags.Static);
        // Stops 0, 160 and 1200 on a 1280 high screen; a step is at most 80.
        foreach (var (from, up, to) in new[] { (70, true, 0), (100, true, 160), (200, true, 160), (300, true, 1200),
            (110, false, 0), (130, false, 160), (1000, false, 160), (1150, false, 1200), (160, true, 160) })
        {
            shtorka3.boxPos = from;
            expand.SetValue(null, up);
            // From 160 with the flag true the box stays at 160, a stop.
            g.Do("key Space", "wait");
            Assert.Equal(to, shtorka3.boxPos);
        }
    }
}
