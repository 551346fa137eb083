// The host's part: runs the frame loop at a fixed step, turns commands into key presses, clicks and
// control changes, and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    public const float step = 0.02f;   //  one frame, seconds

    public readonly Scene scene;
    public bool quit;
    readonly TextWriter output;

    public Host(Scene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
        Application.quitting += () => quit = true;
    }

    //------------------------------------------------------------------------------

    // One command: wait S, press KEY, hold KEY S, click NAME, set NAME VALUE or show.
    public void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "wait": Wait(Number(words[1])); break;
                case "press": Hold(Enum.Parse<KeyCode>(words[1]), 0); break;
                case "hold": Hold(Enum.Parse<KeyCode>(words[1]), Number(words[2])); break;
                case "click": Click(words[1]); break;
                case "set": Set(words[1], words[2]); break;
                case "show": Show(); break;
                default: output.WriteLine("unknown command: " + command); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            output.WriteLine("cannot read: " + command);
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    //------------------------------------------------------------------------------

    // Runs frames for that many seconds of real time, also while the game is paused.
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / step) && !quit; i++)
        {
            Engine.Frame(step);
        }
    }

    // The key goes down on the next frame and stays held for that long (one frame at least).
    public void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Engine.Frame(step);
        Wait(seconds - step);
        Input.SetKey(key, false);
    }

    //------------------------------------------------------------------------------

    // Clicks a button as a pointer would: only when it is shown and interactable.
    public void Click(string name)
    {
        Button btn = Reachable<Button>(name);
        if (btn != null)
        {
            btn.onClick.Invoke();
        }
    }

    // Sets a slider (a number), a toggle (true or false) or a dropdown (an index) as a user would.
    public void Set(string name, string value)
    {
        Selectable control = Reachable<Selectable>(name);
        if (control is Slider sld)
        {
            sld.value = Number(value);
        }
        else if (control is Toggle tgl)
        {
            tgl.isOn = bool.Parse(value);
        }
        else if (control is Dropdown drd)
        {
            drd.value = int.Parse(value);
        }
    }

    T Reachable<T>(string name) where T : Selectable
    {
        GameObject go = scene.Find(name);
        T control = go == null ? null : go.GetComponent<T>();
        string why = control == null ? "there is no " + (typeof(T) == typeof(Button) ? "button " : "control ") + name
            : !go.activeInHierarchy ? name + " is not shown"
            : !control.interactable ? name + " is disabled" : null;
        if (why != null)
        {
            output.WriteLine(why);
            return null;
        }
        return control;
    }

    //------------------------------------------------------------------------------

    // What the screen shows, one thing a line.
    public void Show()
    {
        Camera cam = Camera.main;
        output.WriteLine("camera " + cam.transform.position + " size " + cam.orthographicSize.ToString("0.00"));
        if (scene.splash != null)
        {
            output.WriteLine("intro");
        }
        GameObject txtIntro = scene.Find("txtIntro");
        if (txtIntro != null && txtIntro.activeInHierarchy)
        {
            output.WriteLine("txtIntro: " + txtIntro.GetComponent<Text>().text);
        }
        ShowUI(scene.canvas.transform);
        ShowField();
        output.WriteLine("screen " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        AudioSource music = scene.musicCtrl.GetComponent<AudioSource>();
        AudioSource effects = scene.gameCtrl.GetComponent<AudioSource>();
        output.WriteLine(string.Format("volume master {0:0.00}, effects {1:0.00}, music {2:0.00}; music playing: {3}",
            AudioListener.volume, effects.volume, music.volume, music.isPlaying ? music.clip.name : "none"));
        output.WriteLine("effects played: " + string.Join(", ", effects.shotsPlayed.Select(clip => clip.name)));
        effects.shotsPlayed.Clear();
    }

    // Shown texts, buttons and controls; a caption is shown with its button or dropdown.
    void ShowUI(Transform parent)
    {
        foreach (Transform tr in parent)
        {
            GameObject go = tr.gameObject;
            if (!go.activeSelf)
            {
                continue;
            }
            Text txt = go.GetComponent<Text>();
            Selectable control = go.GetComponent<Selectable>();
            string disabled = control != null && !control.interactable ? " (disabled)" : "";
            if (txt != null && tr.parent.GetComponent<Selectable>() == null)
            {
                output.WriteLine(go.name + ": " + txt.text);
            }
            else if (control is Button)
            {
                output.WriteLine(go.name + " [" + tr.GetChild(0).GetComponent<Text>().text + "]" + disabled);
            }
            else if (control is Dropdown drd)
            {
                output.WriteLine(go.name + " = " + drd.value + " \"" + drd.captionText.text + "\"" + disabled);
            }
            else if (control is Slider sld)
            {
                output.WriteLine(go.name + " = " + sld.value.ToString("0.00", CultureInfo.InvariantCulture) + disabled);
            }
            else if (control is Toggle tgl)
            {
                output.WriteLine(go.name + " = " + tgl.isOn.ToString().ToLower() + disabled);
            }
            ShowUI(tr);
        }
    }

    //------------------------------------------------------------------------------

    // The game field, top line first, each cell in column order as its field box's label and
    // alpha, with * and its alpha where the player's box stands on it; then the falling box.
    void ShowField()
    {
        if (!scene.gameField.activeSelf)
        {
            output.WriteLine("field hidden");
            return;
        }
        if (scene.defGField.activeSelf)
        {
            output.WriteLine("number field shown");
        }
        int gameType = scene.Get<Dropdown>("drdownGType").value;
        Transform field = scene.gameField.transform;
        Transform falling = FallingBox;
        for (int i = field.childCount - 1; i >= 0; i--)
        {
            Transform[] cells = field.GetChild(i).Cast<Transform>().OrderBy(cell => cell.position.x).ToArray();
            output.WriteLine("line " + i + ": " + string.Join(" | ", cells.Select(cell =>
            {
                GameObject player = cell.GetChild(gameType).gameObject;
                GameObject fieldBox = cell.GetChild(1 - gameType).gameObject;
                return fieldBox.name + " " + Alpha(fieldBox) + (player.activeSelf && player.transform != falling ? " *" + Alpha(player) : "");
            })));
        }
        if (falling != null)
        {
            PrshtCtrl prsht = scene.parashute.GetComponent<PrshtCtrl>();
            string parachute = prsht.IsClosed() ? "closed" : prsht.IsOpened() ? "opened" : "opening";
            output.WriteLine("box " + falling.gameObject.name + " column " + Cell(falling.position.x) + " row " + Cell(falling.position.y)
                + ", trail " + (scene.trailSphere.GetComponent<TrailRenderer>().enabled ? "on" : "off")
                + ", parachute " + parachute + " " + scene.parashute.transform.localScale.x.ToString("0.00", CultureInfo.InvariantCulture)
                + (scene.imgPrsht.activeInHierarchy ? ", parachute icon shown" : ""));
        }
    }

    static string Alpha(GameObject box)
    {
        return box.GetComponent<SpriteRenderer>().color.a.ToString("0.00", CultureInfo.InvariantCulture);
    }

    // The trail is parented to the box while it falls.
    public Transform FallingBox
    {
        get { return scene.trailSphere.transform.parent; }
    }

    // The column (or row) of a world position: 0 at -4.48, one a cell of 1.28.
    public static int Cell(float pos)
    {
        return Mathf.RoundToInt((pos + 4.48f) / 1.28f);
    }
}
