using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A start of the example's scene, driven with the commands a user types; what the activity is
/// asked is read from standard output. Each start runs in a load context of its own, so that the
/// game's statics are as a new process has them.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly Host host;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string ownData;

    /// <summary>Starts with the data folder given, or with a new one that goes with the game.</summary>
    public Game(string data = null, int seed = 1)
    {
        if (data == null) Directory.CreateDirectory(data = ownData = NewData());
        Console.SetOut(output);
        host = Host.Start(data, seed);
    }

    /// <summary>
    /// True in the test's own context, after the calling test method has run whole in a fresh
    /// one; false inside that fresh context, where the test goes on.
    /// </summary>
    public static bool Elsewhere(object test, [CallerMemberName] string method = null, params object[] args)
    {
        if (AssemblyLoadContext.GetLoadContext(typeof(Game).Assembly) != AssemblyLoadContext.Default) return false;
        Run(test.GetType(), method, args);
        return true;
    }

    /// <summary>Runs a method of a test class in a fresh load context; the thread's culture is kept.</summary>
    public static void Run(Type type, string method, params object[] args)
    {
        var context = new Fresh();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        Type t = context.LoadFromAssemblyPath(typeof(Game).Assembly.Location).GetType(type.FullName);
        try { t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(t), args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        finally { context.Unload(); System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    class Fresh : AssemblyLoadContext
    {
        public Fresh() : base(true) { }
        protected override Assembly Load(AssemblyName name) =>
            name.Name is "UnityEngine" or "Assembly-CSharp" or "Example" or "Tests"
                ? LoadFromAssemblyPath(Path.Combine(Path.GetDirectoryName(typeof(Game).Assembly.Location), name.Name + ".dll"))
                : null;
    }

    public static string NewData() => Path.Combine(Path.GetTempPath(), "dicetest-" + Guid.NewGuid().ToString("N"));

    public Game Do(params string[] commands)
    {
        foreach (string c in commands) host.Run(c);
        return this;
    }

    public string Out => output.ToString();
    public string Show() => host.Show();

    /// <summary>Quits as the host does, and no script raised an error.</summary>
    public void Quit()
    {
        host.Quit();
        Assert.Empty(Debug.errors);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (ownData != null) Directory.Delete(ownData, true);
    }

    /// <summary>A picture file read as the game reads it, waited for.</summary>
    public static Texture2D Picture(string path)
    {
        var read = new WWW("file://" + path);
        return read.isDone ? read.texture : null;
    }

    /// <summary>A picture file of one colour.</summary>
    public static void Png(string path, int width, int height, Color c)
    {
        var t = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++) t.SetPixel(x, y, c);
        File.WriteAllBytes(path, t.EncodeToPNG());
    }
}
