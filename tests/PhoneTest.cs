using System;
using System.IO;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game;
using Player;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh app on the phone stand-in for each test: its own save folder, the services of a new run,
/// the menu scene open.
/// </summary>
public abstract class PhoneTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "lettergame-test-" + Guid.NewGuid());
    protected Phone phone;

    protected PhoneTest()
    {
        Open();
    }

    /// <summary>
    /// Quits and starts the app again over the same save folder.
    /// </summary>
    protected void Restart()
    {
        phone.Run("quit");
        Open();
    }

    private void Open()
    {
        Engine.Reset();
        Config.Reset();
        // A new process would start with no Pause Fixer; the engine reset destroyed the last one.
        typeof(PauseFixer).GetProperty("isInitialized").GetSetMethod(true).Invoke(null, new object[] { false });
        Engine.persistentDataPath = dataPath;
        phone = Phone.Start();
    }

    protected string Screen()
    {
        return ScreenPrinter.Print();
    }

    /// <summary>
    /// Marks the first-game tutorial as done, so Play opens a normal game.
    /// </summary>
    protected void SkipTutorial()
    {
        ServiceLocator.GetDB().SetBool("initial_tutorial_finished", true, true);
    }

    public void Dispose()
    {
        Assert.Empty(Engine.exceptions);
        Engine.Reset();
        Config.Reset();
        Directory.Delete(dataPath, true);
    }
}
