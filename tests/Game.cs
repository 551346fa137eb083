// Plays the example's scene through the stand-in's frame loop as a player would, with its own
// temporary PlayerPrefs file and a seeded Random.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string prefsFile;
    public Scene scene;
    public Host host;
    readonly StringWriter screen = new StringWriter();

    public Game(string prefsFile = null, string lang = "en_US.UTF-8")
    {
        this.prefsFile = prefsFile ?? Path.GetTempFileName();
        if (prefsFile == null)
        {
            File.Delete(this.prefsFile);
        }
        Environment.SetEnvironmentVariable("LANG", lang);
        PlayerPrefs.path = this.prefsFile;
        UnityEngine.Random.InitState(7);
        scene = new Scene();
        host = new Host(scene, screen);
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }

    //------------------------------------------------------------------------------

    // Waits for the intro's 2 s, then skips the rest with Escape.
    public Game SkipIntro()
    {
        host.Wait(2.1f);
        host.Run("press Escape");
        return this;
    }

    // Opens the settings, sets each "NAME VALUE" as a user would and closes them.
    public Game Settings(params string[] values)
    {
        host.Run("press F3");
        foreach (string value in values)
        {
            Assert.Equal("", Run("set " + value));
        }
        host.Run("press F3");
        return this;
    }

    // Runs one command and returns what it printed.
    public string Run(string command)
    {
        screen.GetStringBuilder().Clear();
        host.Run(command);
        return screen.ToString();
    }

    public string Text(string name)
    {
        return scene.Get<Text>(name).text;
    }

    public bool Shown(string name)
    {
        return scene.Find(name).activeInHierarchy;
    }

    public Transform Falling
    {
        get { return host.FallingBox; }
    }

    //------------------------------------------------------------------------------

    // The player boxes shown on the cells of a game-field line (game type "Find result").
    public Transform[] ShownPlayerBoxes(int line)
    {
        return scene.gameField.transform.GetChild(line).Cast<Transform>()
            .Select(cell => cell.GetChild(0)).Where(box => box.gameObject.activeSelf).ToArray();
    }

    // Waits for the next box while the active line fades in; null when none comes.
    public Transform NextBox()
    {
        for (int i = 0; i < 500 && Falling == null; i++)
        {
            host.Wait(Host.step);
        }
        return Falling;
    }

    // Steers the next box onto its own cell (or one column off) and drops it with Down held;
    // false when no box came.
    public bool Drop(bool onOwnCell = true)
    {
        Transform box = NextBox();
        if (box == null)
        {
            return false;
        }
        int column = Host.Cell(box.parent.position.x);
        int target = onOwnCell ? column : column == 7 ? 6 : column + 1;
        while (Host.Cell(box.position.x) != target)
        {
            host.Hold(Host.Cell(box.position.x) < target ? KeyCode.RightArrow : KeyCode.LeftArrow, 0);
        }
        Input.SetKey(KeyCode.DownArrow, true);
        for (int i = 0; i < 500 && Falling == box; i++)
        {
            host.Wait(Host.step);
        }
        Input.SetKey(KeyCode.DownArrow, false);
        return true;
    }

    // Drops every box of the active line onto its own cell.
    public void SolveLine()
    {
        for (int i = 0; i < 8; i++)
        {
            Drop();
        }
    }
}
