using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, run as a user would.</summary>
public class JobTests
{
    const string OpenGallery = "send Main JavaMessage dice_select";
    const string TapPreview = "tap 406 399";
    const string Roll = "key F10";

    [Fact]
    public void Start_FirstStartThenRestartBringsTheStateBack()
    {
        if (Game.Elsewhere(this)) return;
        string data = Game.NewData();
        using (var g = new Game(data))
        {
            Assert.Contains("activity: Launch()", g.Out);
            Assert.Equal(7, tables.tableList.Count);
            Assert.StartsWith("mode 2 table 1 background 1 ", g.Show());
            g.Do(OpenGallery, TapPreview, Roll, "wait", "send Main setTableBG 5", "tap 223 1225", "wait");
            g.Quit();
        }
        Game.Run(GetType(), nameof(Restarted), data);
    }

    public void Restarted(string data)
    {
        using var g = new Game(data);
        Assert.StartsWith("mode 2 table 2 background 2 ", g.Show());
    }
}
