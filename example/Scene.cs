// The host's part: builds in code the scene that the Unity editor would hold, from the scripts in
// src/, sets the public fields as the Inspector sets them and wires the controls to their handlers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Every object is made through Make and kept in named, so later steps and Host look objects up by
/// name; the constructor builds everything first and wires the scripts only afterwards, because
/// Wire throws when a field's object does not exist yet.
/// </summary>
public class Scene
{
    /// <summary>
    /// Spacing of cells in world units, counted from an origin at -4.48: column j sits at -4.48 + j
    /// × 1.28, so j = 7 lands on 4.48, and Host.Cell maps 4.48 back to (4.48 + 4.48) / 1.28 = 7.
    /// </summary>
    const float boxWidth = 1.28f;

    // Every object made, by name; objects are named after the fields that hold them.
    readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    public readonly GameCtrl gameCtrl;
    public readonly MusicCtrl musicCtrl;
    public readonly GameObject splash, gameField, defGField, trailSphere, parashute, imgPrsht, canvas;

    //------------------------------------------------------------------------------

    public Scene()
    {
        // Runs before the first object is made, so every component of this scene is registered
        // through Attach after it.
        Engine.Reset();
        GameObject cam = Make("mainCamera", null);
        cam.AddComponent<Camera>().orthographicSize = 12;
        cam.transform.position = new Vector3(8, -6, -10);

        // Made before the intro, so that the Escape that skips it does not reach Exit as well.
        GameObject gameCtrlObj = Make("gameCtrl", null);
        // Added before GameCtrl, so the source is already on the object when
        // AddComponent<GameCtrl> calls Engine.Wake; Host.Show reads this source for the effects
        // volume and the shots played.
        gameCtrlObj.AddComponent<AudioSource>();
        gameCtrl = gameCtrlObj.AddComponent<GameCtrl>();

        GameObject musicPlayer = Make("musicPlayer", null);
        musicPlayer.AddComponent<AudioSource>();
        musicCtrl = musicPlayer.AddComponent<MusicCtrl>();
        // The second argument is the length in seconds; the audio stub reports it back as the
        // clip's length, which decides how long isPlaying stays true for a clip that does not
        // loop.
        musicCtrl.menuMusic = Clip("menuMusic", 5);
        musicCtrl.gMusicLst = new[] { Clip("gameMusic1", 3), Clip("gameMusic2", 4), Clip("gameMusic3", 5) };
        LangCtrl langCtrl = Make("langLocal", null).AddComponent<LangCtrl>();

        splash = BuildSplash();
        defGField = Make("defGField", null, false);
        // Needs defGField to exist, since every template line is made as its child.
        BuildTemplateLines();
        gameField = Make("gameField", null);
        trailSphere = Make("trailSphere", null, false);
        // Starts as an inactive root with its TrailRenderer off; Host.FallingBox takes the trail's
        // parent as the falling box, so while it has no parent no box is reported.
        trailSphere.AddComponent<TrailRenderer>().enabled = false;
        parashute = Make("parashute", null, false);
        parashute.AddComponent<SpriteRenderer>();
        parashute.AddComponent<PrshtCtrl>();
        // Host.ShowField prints localScale.x of this object as the parachute size, so it reads
        // 0.10 at the start.
        parashute.transform.localScale = new Vector2(0.1f, 0.1f);

        canvas = Make("canvas", null);
        BuildMenu();
        BuildOptions();
        BuildPanels();
        // imgPrsht is made by BuildMenu, so it can only be looked up after that call; the
        // dictionary's indexer would throw KeyNotFoundException before it.
        imgPrsht = named["imgPrsht"];

        // Wiring waits until every panel exists, since each public field of these scripts must
        // resolve to a named object or the constructor throws.
        Wire(gameCtrl);
        Wire(musicCtrl);
        Wire(splash.GetComponent<SplashCtrl>());
        // The two pairs map LangCtrl's fields txtBtnNewGame and drdGType to the objects
        // btnNGameText and drdownGType, whose names differ from the fields.
        Wire(langCtrl, ("txtBtnNewGame", "btnNGameText"), ("drdGType", "drdownGType"));
        // Wire skips AudioClip fields, so GameCtrl's single clips are filled here, each a
        // one-second clip named after its field; MusicCtrl's clips are set directly above.
        foreach (FieldInfo field in typeof(GameCtrl).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(gameCtrl, Clip(field.Name, 1));
            }
        }
        // Called last, once every object exists and every field is set.
        Engine.Begin();
    }

    //------------------------------------------------------------------------------

    public GameObject Find(string name)
    {
        // Unknown names give null rather than an exception; Host.Reachable relies on that to print
        // that there is no such control.
        return named.TryGetValue(name, out GameObject go) ? go : null;
    }

    public T Get<T>(string name)
    {
        // Unlike Find, an unknown name throws KeyNotFoundException from the dictionary.
        return named[name].GetComponent<T>();
    }

    //------------------------------------------------------------------------------

    GameObject Make(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Parented before SetActive, so the Engine.Wake that SetActive calls sees the object
        // already in its place, where activeInHierarchy depends on the parent.
        go.transform.SetParent(parent == null ? null : parent.transform, false);
        go.SetActive(active);
        // A taken name is overwritten: the newer object is the one found by name, while the older
        // one stays in the tree.
        named[name] = go;
        return go;
    }

    static AudioClip Clip(string name, int seconds)
    {
        // Stereo at 44100 samples a second: Clip("menuMusic", 5) makes 5 × 44100 = 220500 samples,
        // which the audio stub turns back into a length of 220500 / 44100 = 5 seconds.
        return AudioClip.Create(name, seconds * 44100, 2, 44100, false);
    }

    //------------------------------------------------------------------------------

    // Groups of columns of cells, each cell off its column's origin so that it slides in; columns
    // past index 7 hide on arrival. Child 7 is the text that the intro shows and leaves behind
    // when it goes; a blank placeholder names it.
    GameObject BuildSplash()
    {
        GameObject intro = Make("splash", null);
        intro.AddComponent<SplashCtrl>();
        for (int i = 0; i < 8; i++)
        {
            // txtIntro is made just before group 7, so it lands as child 7 of the intro while the
            // groups take children 0 to 6 and 8.
            if (i == 7)
            {
                Make("txtIntro", intro, false).AddComponent<Text>().text = "(score text)";
            }
            GameObject group = Make("group" + i, intro);
            // Groups run downward: group 0 sits at y 4.48 and group 7 at 4.48 - 7 × 1.28 = -4.48.
            group.transform.localPosition = new Vector2(0, 4.48f - i * boxWidth);
            for (int j = 0; j < 10; j++)
            {
                GameObject column = Make("column" + i + "_" + j, group);
                // Columns run from x -4.48 at j = 0 to -4.48 + 9 × 1.28 = 7.04 at j = 9; only
                // columns 8 and 9 lie past 4.48.
                column.transform.localPosition = new Vector2(-4.48f + j * boxWidth, 0);
                GameObject cell = Make("cell" + i + "_" + j, column);
                cell.AddComponent<SpriteRenderer>();
                // The cell starts 6 + 2j above its column's origin, from 6 for column 0 to 24 for
                // column 9, so later columns start higher.
                cell.transform.localPosition = new Vector2(0, 6 + 2 * j);
            }
        }
        return intro;
    }

    //------------------------------------------------------------------------------

    // Cell j of line i holds the expression "(i+2)x(j+2)" and its result, each named by its label.
    void BuildTemplateLines()
    {
        for (int i = 0; i < 8; i++)
        {
            GameObject line = Make("line" + i, defGField);
            line.transform.localPosition = new Vector2(0, -4.48f + i * boxWidth);
            for (int j = 0; j < 8; j++)
            {
                GameObject cell = Make("cell" + i + j, line);
                cell.transform.localPosition = new Vector2(-4.48f + j * boxWidth, 0);
                // For i = 1 and j = 3 the labels are "3x5" and "15"; i and j from 0 to 7 cover the
                // tables of 2 to 9.
                string[] labels = { (i + 2) + "x" + (j + 2), ((i + 2) * (j + 2)).ToString() };
                for (int k = 0; k < 2; k++)
                {
                    // Made without Make and so kept out of named: results repeat across cells, as
                    // 2x6 and 3x4 both give 12, and would overwrite one another there.
                    GameObject box = new GameObject(labels[k]);
                    box.transform.SetParent(cell.transform, false);
                    // k is both the child index and the sorting order: the expression is child 0
                    // and the result is child 1, drawn above it.
                    box.AddComponent<SpriteRenderer>().sortingOrder = k;
                    box.AddComponent<BoxCtrl>();
                }
            }
        }
    }

    //------------------------------------------------------------------------------

    void BuildMenu()
    {
        GameObject pnlMenu = Make("pnlMenu", canvas, false);
        // The button is a child of pnlMenu, which starts hidden, so Host.Reachable reports it as
        // not shown until the panel is activated.
        MakeButton("BtnNewGame", pnlMenu, "btnNGameText", gameCtrl.BtnNewGameClick);
        MakeButton("btnOptions", pnlMenu, "txtBtnOptions", gameCtrl.BtnOptionsClick);
        // MakeButton returns the button's object, so it can be hidden at once; the pause button
        // starts inactive even inside its panel.
        MakeButton("btnPause", pnlMenu, "txtBtnPause", gameCtrl.BtnPauseClick).SetActive(false);
        MakeButton("btnHelp", pnlMenu, "txtBtnHelp", gameCtrl.BtnHelpClick);
        // The help and message OK buttons are the only ones given fixed captions here.
        named["txtBtnHelp"].GetComponent<Text>().text = "?";
        MakeButton("btnExit", pnlMenu, "txtBtnExit", gameCtrl.BtnExitClick);
        // Hidden with SetActive(false), so Host.ShowUI, which checks activeSelf, skips them and
        // their subtrees.
        MakeText("txtScore", canvas).SetActive(false);
        MakeText("eCountText", canvas).SetActive(false);
        MakeText("txtTime", canvas).SetActive(false);
        // A bare object with no component; the constructor takes it from named into the imgPrsht
        // field.
        Make("imgPrsht", canvas, false);
    }

    //------------------------------------------------------------------------------

    // Each control follows its caption Text, which LangCtrl relabels.
    void BuildOptions()
    {
        // Dropdown index n shows the table n + 2: index 0 is "2" and index 7 is "9".
        string[] lines = { "2", "3", "4", "5", "6", "7", "8", "9" };
        GameObject pnlOptions = Make("pnlOptions", canvas, false);
        MakeText("txtLNumbers", pnlOptions);
        MakeText("txtLFrom", pnlOptions);
        // The dropdown's new value v is dropped, since the handlers take no arguments.
        MakeDropdown("drdwnLFrom", pnlOptions, lines).onValueChanged.AddListener(v => gameCtrl.DrDwnLFromOnChange());
        MakeText("txtLTo", pnlOptions);
        MakeDropdown("drdwnLTo", pnlOptions, lines).onValueChanged.AddListener(v => gameCtrl.DrDwnLToOnChange());
        MakeText("txtLNmbrsInfo", pnlOptions);
        MakeText("txtGameType", pnlOptions);
        // Two options, so the value can be 0 or 1; Host.ShowField uses that value to pick a cell's
        // child.
        MakeDropdown("drdownGType", pnlOptions, "", "");
        MakeText("txtSpeed", pnlOptions);
        MakeText("txtSpeedMin", pnlOptions);
        // Speed, shuffle and game mode get no listeners here.
        Make("sldSpeed", pnlOptions).AddComponent<Slider>().maxValue = 10;
        MakeText("txtSpeedMax", pnlOptions);
        MakeText("txtShuffle", pnlOptions);
        Make("tglShuffle", pnlOptions).AddComponent<Toggle>();
        MakeText("txtGameMode", pnlOptions);
        MakeDropdown("drdGameMode", pnlOptions);

        GameObject pnlExtOpt = Make("pnlExtOpt", canvas, false);
        MakeText("txtScrRes", pnlExtOpt);
        MakeDropdown("drdScreenRes", pnlExtOpt).onValueChanged.AddListener(v => gameCtrl.OnDrdScrResChanged());
        // Game and effects volume go to GameCtrl, music volume to MusicCtrl.
        MakeVolume(pnlExtOpt, "txtGVolume", "sldGVolume", gameCtrl.OnSldGVolumeChange);
        MakeVolume(pnlExtOpt, "txtEffVol", "sldEffectsVol", gameCtrl.OnSldEffVolChange);
        MakeVolume(pnlExtOpt, "txtMusicVol", "sldMusicVol", musicCtrl.OnSldMusicVolChange);
        MakeText("txtLanguage", pnlExtOpt);
        MakeDropdown("drdLangLocal", pnlExtOpt).onValueChanged.AddListener(v => gameCtrl.OnDrdLangLocalChange());
    }

    //------------------------------------------------------------------------------

    void BuildPanels()
    {
        GameObject pnlMsg = Make("pnlMsg", canvas, false);
        MakeText("txtMsg", pnlMsg);
        MakeButton("btnMsgOK", pnlMsg, "txtBtnMsgOK", gameCtrl.BtnMsgOkClick);
        named["txtBtnMsgOK"].GetComponent<Text>().text = "OK";

        GameObject pnlHelp = Make("pnlHelp", canvas, false);
        MakeText("txtHelp", pnlHelp);
        // The close button's caption is named txtBtnOK, apart from txtBtnMsgOK, so both stay in
        // named.
        MakeButton("btnHelpClose", pnlHelp, "txtBtnOK", gameCtrl.BtnHelpCloseClick);
        MakeButton("btnAbout", pnlHelp, "txtBtnAbout", gameCtrl.BtnAboutClick);
        // Blank placeholder for the about panel's art.
        MakeText("txtAbout", Make("pnlAbout", canvas, false)).GetComponent<Text>().text = "(about the author)";
    }

    //------------------------------------------------------------------------------

    GameObject MakeText(string name, GameObject parent)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Text>();
        return go;
    }

    GameObject MakeButton(string name, GameObject parent, string captionName, UnityAction onClick)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        // The caption is the button's first child, which Host.ShowUI reads with GetChild(0); since
        // its parent has a Selectable, ShowUI does not also print it as a text.
        MakeText(captionName, go);
        return go;
    }

    Dropdown MakeDropdown(string name, GameObject parent, params string[] options)
    {
        // Returns the Dropdown rather than its object, so callers can attach onValueChanged
        // listeners.
        Dropdown drd = Make(name, parent).AddComponent<Dropdown>();
        foreach (string option in options)
        {
            drd.options.Add(new Dropdown.OptionData(option));
        }
        // The caption is named after the dropdown plus Caption and sits under it, so Host.ShowUI
        // prints it with the dropdown, not on its own.
        drd.captionText = MakeText(name + "Caption", drd.gameObject).GetComponent<Text>();
        // Puts the text of the option at the current value into the caption, as Unity's
        // RefreshShownValue does.
        drd.RefreshShownValue();
        return drd;
    }

    // A volume slider from 0 to 1 between its caption and its Min and Max captions.
    void MakeVolume(GameObject parent, string caption, string name, UnityAction onChange)
    {
        MakeText(caption, parent);
        MakeText(caption + "Min", parent);
        // Slider values run from 0 to 1 by default; the new value is dropped, since the handlers
        // take no arguments.
        Make(name, parent).AddComponent<Slider>().onValueChanged.AddListener(v => onChange());
        MakeText(caption + "Max", parent);
    }

    //------------------------------------------------------------------------------

    // Sets each public field of a script that holds an object or a component to the object of the
    // field's name, or of the name given for it; AudioClips are set apart.
    void Wire(MonoBehaviour script, params (string field, string obj)[] aliases)
    {
        // Type.GetFields() gives public fields only, so private fields are left as the script sets
        // them.
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            Type type = field.FieldType;
            if (type == typeof(AudioClip) || type == typeof(AudioClip[]))
            {
                continue;
            }
            string objName = field.Name;
            foreach ((string alias, string obj) in aliases)
            {
                // Each alias is checked in turn; when two name the same field, the last one wins.
                objName = alias == field.Name ? obj : objName;
            }
            // A missing name leaves go null; a GameObject field takes the object itself, and any
            // other type takes the object's first component of that type, which is null when there
            // is none.
            object value = !named.TryGetValue(objName, out GameObject go) || type == typeof(GameObject) ? go : go.GetComponent(type);
            // A null here stops construction with an InvalidOperationException naming the script
            // and the field.
            field.SetValue(script, value ?? throw new InvalidOperationException(script.GetType().Name + "." + field.Name + " has no object"));
        }
    }
}
