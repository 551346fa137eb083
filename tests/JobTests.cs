// One short test for each thing the game lets the player do, played through the example's scene.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own Game and disposes it so that its temporary prefs file is deleted. The
/// engine, time, input and prefs of UnityEngine are static and shared, which is why the assembly
/// runs the tests one at a time.
/// </summary>
public class JobTests
{
    [Fact]
    public void Intro_CameraGlidesInWhileCellsSlide_ThenMenuAppears_EscapeSkips()
    {
        using (Game g = new Game())
        {
            // At 2.2 s the intro is midway: the camera size is still well away from its final 6,
            // cell0_1 has not settled, and the menu is hidden.
            g.host.Wait(2.2f);
            Assert.InRange(Camera.main.orthographicSize, 6.1f, 11.9f);
            Assert.InRange(g.scene.Find("cell0_1").transform.localPosition.y, 0.1f, 7.9f);
            Assert.False(g.Shown("BtnNewGame"));
            // Two more seconds, 4.2 s in all, end the intro. The Vector3 check goes through the
            // Equals of UnityEngine.Vector3, so it allows 1e-5.
            g.host.Wait(2);
            Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
            Assert.Equal(6f, Camera.main.orthographicSize);
            Assert.True(g.Shown("BtnNewGame") && g.scene.defGField.activeSelf && g.scene.splash == null);
            Assert.True(g.scene.Find("txtIntro") != null && g.Shown("txtIntro"));
        }
        // The same end state after skipping at 2.1 s with Escape; quit stays false, so Escape
        // during the intro only skips it.
        using (Game g = new Game().SkipIntro())
        {
            Assert.Equal(6f, Camera.main.orthographicSize);
            Assert.True(g.Shown("BtnNewGame") && g.scene.splash == null && !g.host.quit);
            Assert.True(g.scene.Find("txtIntro") != null && g.Shown("txtIntro"));
        }
    }

    [Fact]
    public void NewGame_BuildsFieldFadesInActiveLineAndDropsABox()
    {
        using Game g = new Game().SkipIntro();
        g.Run("show");
        g.Run("press F2");
        Assert.Equal("CLOSE GAME", g.Text("btnNGameText"));
        Assert.True(g.Shown("btnPause") && g.Shown("txtScore") && g.Shown("txtTime"));
        // While a game runs, the settings and help buttons and the demo field are hidden; 200 is
        // the score target of the default mode.
        Assert.False(g.Shown("btnOptions") || g.Shown("btnHelp") || g.scene.defGField.activeSelf);
        Assert.Equal("Score: 0 / 200", g.Text("txtScore"));
        Assert.Equal(8, g.scene.gameField.transform.childCount);
        // NextBox returns only once a box falls, so by then the first line has faded in and every
        // cell's second child is opaque.
        g.NextBox();
        foreach (Transform cell in g.scene.gameField.transform.GetChild(0))
        {
            Assert.True(cell.GetChild(1).GetComponent<BoxCtrl>().IsOpaque());
        }
        string screen = g.Run("show");
        // A new box starts in column 4 of the top row 7, labelled with a one-digit by one-digit
        // product.
        Assert.Matches("box [0-9]x[0-9] column 4 row 7", screen);
        Assert.Contains("effects played: audioNewGame, audioNewActiveBox", screen);
        Assert.Contains("music playing: gameMusic2", screen);
    }

    [Fact]
    public void Steering_MovesOneColumnAboveTheActiveLine_FallsAtSliderSpeed_DownSpeedsUp()
    {
        using Game g = new Game().SkipIntro().Settings("sldSpeed 10");
        g.Run("press F2");
        Transform box = g.NextBox();
        // RightArrow moves the box from column 4 to 5. A and Joystick1Button0 then step it left
        // twice, to 3, and D and Joystick1Button2 step it right twice, back to 5.
        g.Run("press RightArrow");
        Assert.Equal(5, Host.Cell(box.position.x));
        g.Run("press A");
        g.Run("press Joystick1Button0");
        Assert.Equal(3, Host.Cell(box.position.x));
        g.Run("press D");
        g.Run("press Joystick1Button2");
        Assert.Equal(5, Host.Cell(box.position.x));
        float y = box.position.y;
        g.host.Wait(0.5f);
        // The expected fall is 1.5 + speed / 2.3 units a second. With sldSpeed 10 that is 1.5 +
        // 4.35 = 5.85, so about 2.92 in 0.5 s, to two decimals. There is no trail at this rate.
        Assert.Equal(0.5 * (1.5 + 10 / 2.3), y - box.position.y, 2);
        Assert.False(g.scene.trailSphere.GetComponent<TrailRenderer>().enabled);
        Input.SetKey(KeyCode.S, true);
        y = box.position.y;
        g.host.Wait(0.2f);
        // Holding S adds 3, giving 8.85 units a second, or about 1.77 in 0.2 s, and it turns the
        // trail on.
        Assert.Equal(0.2 * (1.5 + 10 / 2.3 + 3), y - box.position.y, 2);
        Assert.True(g.scene.trailSphere.GetComponent<TrailRenderer>().enabled);
        Input.SetKey(KeyCode.S, false);
        // Once the box is down at row 0, a sideways key no longer moves it.
        while (Host.Cell(box.position.y) > 0)
        {
            g.host.Wait(Host.step);
        }
        g.Run("press LeftArrow");
        Assert.Equal(5, Host.Cell(box.position.x));
    }

    [Fact]
    public void Parachute_GrowsAndHalvesTheFall_IconBackAfterAMiss()
    {
        using Game g = new Game().SkipIntro();
        g.Run("press F2");
        Transform box = g.NextBox();
        g.Run("press Space");
        Assert.Contains("parachute opening", g.Run("show"));
        g.host.Wait(0.1f);
        // At 0.1 s after Space the parachute is still growing and its icon is hidden; by 0.6 s it
        // is full size.
        Assert.InRange(g.scene.parashute.transform.localScale.x, 0.11f, 0.99f);
        Assert.False(g.Shown("imgPrsht"));
        g.host.Wait(0.5f);
        Assert.Equal(1f, g.scene.parashute.transform.localScale.x);
        float y = box.position.y;
        g.host.Wait(1);
        // With the default speed 2, the fall in 1 s is (1.5 + 0.87) / 2, about 1.18 units, which
        // is half the normal rate.
        Assert.Equal((1.5 + 2 / 2.3) / 2, y - box.position.y, 2);
        // Dropping one column off its cell counts as a miss; afterwards the parachute is gone and
        // its icon is back.
        g.Drop(false);
        Assert.True(g.Shown("imgPrsht"));
        Assert.False(g.scene.parashute.activeSelf);
    }

    [Fact]
    public void Landing_OnOwnCellFlashesAndStays_FullLineScoresAndActivatesNext()
    {
        using Game g = new Game().SkipIntro();
        g.Run("press F2");
        g.Drop();
        Transform[] landed = g.ShownPlayerBoxes(0);
        Assert.Single(landed);
        Assert.Equal(Vector3.zero, landed[0].localPosition);
        Assert.True(landed[0].GetComponent<SpriteRenderer>().color.a < 1);
        // After the first drop and SolveLine's eight tries, the line is complete and scores 10.
        // The field's first child is then a line1 object, over whose cells the next box falls.
        g.SolveLine();
        Assert.Equal("Score: 10 / 200", g.Text("txtScore"));
        Transform next = g.scene.gameField.transform.GetChild(0);
        Assert.StartsWith("line1", next.gameObject.name);
        Assert.Equal(next, g.NextBox().parent.parent);
    }

    [Fact]
    public void Winning_OneCycleShowsStats_OkEnablesTheMenu()
    {
        using Game g = new Game().SkipIntro().Settings("drdGameMode 5", "drdwnLTo 0");
        g.Run("press F2");
        g.SolveLine();
        Assert.StartsWith("The game is won!", g.Text("txtMsg"));
        Assert.Contains("Score: 10", g.Text("txtMsg"));
        Assert.Contains("Errors: 0", g.Text("txtMsg"));
        Assert.Contains("audioWin", g.Run("show"));
        // Clicking a disabled button prints only its name and "is disabled".
        Assert.Equal("BtnNewGame is disabled\n", g.Run("click BtnNewGame"));
        g.Run("click btnMsgOK");
        Assert.False(g.Shown("pnlMsg"));
        Assert.True(g.scene.Get<Button>("BtnNewGame").interactable && g.scene.Get<Button>("btnExit").interactable);
    }

    [Fact]
    public void Cancel_ByButtonF2OrEscape_AlsoWhilePaused()
    {
        using Game g = new Game().SkipIntro();
        // Three ways to end a running game: the game button, F2 again, or Pause then Escape. Each
        // must restore the menu, empty the field, leave timeScale at 1 and bring back the menu
        // theme.
        foreach (string[] cancel in new[] { new[] { "click BtnNewGame" }, new[] { "press F2" }, new[] { "press Pause", "press Escape" } })
        {
            g.Run("press F2");
            g.host.Wait(0.5f);
            foreach (string command in cancel)
            {
                g.Run(command);
            }
            g.host.Wait(0.1f);
            Assert.Equal("NEW GAME", g.Text("btnNGameText"));
            Assert.True(g.Shown("btnOptions") && g.Shown("btnHelp") && !g.Shown("btnPause") && !g.Shown("pnlMsg"));
            Assert.Equal(0, g.scene.gameField.transform.childCount);
            Assert.Equal(1f, Time.timeScale);
            string screen = g.Run("show");
            Assert.Contains("music playing: menuMusic", screen);
            Assert.Contains("audioGameCancel", screen);
        }
    }

    [Fact]
    public void Pause_FreezesAndHidesTheField_AgainResumes()
    {
        using Game g = new Game().SkipIntro();
        g.Run("press F2");
        Transform box = g.NextBox();
        g.Run("click btnPause");
        float y = box.position.y;
        g.host.Wait(1.5f);
        // The box's height stays exactly the same through 1.5 s of pause. The panel shows PAUSE
        // with no OK button, and the field is hidden.
        Assert.Equal(y, box.position.y);
        Assert.Equal("PAUSE", g.Text("txtMsg"));
        Assert.False(g.Shown("btnMsgOK"));
        Assert.Contains("field hidden", g.Run("show"));
        // The Pause key resumes the game: after 0.5 s the box has moved down and the panel is
        // gone.
        g.Run("press Pause");
        g.host.Wait(0.5f);
        Assert.True(box.position.y < y);
        Assert.False(g.Shown("pnlMsg"));
    }

    [Fact]
    public void Settings_OpenLockTheMenu_AndSetTheGame()
    {
        using Game g = new Game().SkipIntro();
        // F3 opens both settings panels and locks the other menu buttons. The resolution dropdown
        // starts at index 3, 1920x1080, which is the Screen's starting mode.
        g.Run("press F3");
        Assert.True(g.Shown("pnlOptions") && g.Shown("pnlExtOpt"));
        Assert.Equal("BtnNewGame is disabled\n", g.Run("click BtnNewGame"));
        Assert.Equal("btnHelp is disabled\n", g.Run("click btnHelp"));
        Assert.Contains("drdScreenRes = 3 \"1920x1080\"", g.Run("show"));
        g.Run("press Escape");
        Assert.False(g.Shown("pnlOptions") || g.Shown("pnlExtOpt"));
        g.Settings("drdScreenRes 0", "drdownGType 1", "tglShuffle false", "drdGameMode 5", "drdwnLFrom 2", "drdwnLTo 4");
        Assert.Equal(800, Screen.currentResolution.width);
        g.Run("press F2");
        Assert.Equal(3, g.scene.gameField.transform.childCount);
        Assert.Equal("Score: 0", g.Text("txtScore"));
        Assert.Contains("line 0: 4x2 0.00 | 4x3 0.00 | 4x4 0.00 | 4x5 0.00 | 4x6 0.00 | 4x7 0.00 | 4x8 0.00 | 4x9 0.00", g.Run("show"));
        Assert.Matches("^[0-9]+$", g.NextBox().gameObject.name);
    }

    [Fact]
    public void Sound_MenuLoops_GameTracksFollow_VolumesStopAndSilence()
    {
        using Game g = new Game().SkipIntro();
        // After 6 s at the menu its theme is still playing; 5.5 s into a game, gameMusic3 has
        // followed gameMusic2.
        g.host.Wait(6);
        Assert.Contains("music playing: menuMusic", g.Run("show"));
        g.Run("press F2");
        g.host.Wait(5.5f);
        Assert.Contains("music playing: gameMusic3", g.Run("show"));
        g.Run("press F2");
        g.Run("press F3");
        // Music volume 0 stops the music, and 0.5 brings the menu theme back. Master volume 0 also
        // silences it. With effects at 0, a new game plays no effects.
        g.Run("set sldMusicVol 0");
        Assert.Contains("music playing: none", g.Run("show"));
        g.Run("set sldMusicVol 0.5");
        Assert.Contains("volume master 0.50, effects 1.00, music 0.50; music playing: menuMusic", g.Run("show"));
        g.Run("set sldGVolume 0");
        Assert.Contains("music playing: none", g.Run("show"));
        g.Run("set sldGVolume 1");
        g.Run("set sldEffectsVol 0");
        g.Run("press F3");
        g.Run("press F2");
        Assert.Contains("effects played: \n", g.Run("show"));
        // Music volume at zero during a game (the slider moved as the settings would move it):
        // back at the menu, raising it plays the menu theme, not the game tracks.
        g.scene.Get<Slider>("sldMusicVol").value = 0;
        g.host.Wait(1.5f);
        g.Run("press F2");
        g.scene.Get<Slider>("sldMusicVol").value = 1;
        g.host.Wait(1.5f);
        Assert.Contains("music playing: menuMusic", g.Run("show"));
    }

    [Fact]
    public void Language_DefaultFromSystem_ChoosingOneRelabelsAll()
    {
        using Game g = new Game(lang: "de_DE.UTF-8").SkipIntro();
        Assert.Equal("NEUES SPIEL", g.Text("btnNGameText"));
        g.Settings("drdLangLocal 3");
        Assert.Equal("NOUVEAU JEU", g.Text("btnNGameText"));
        Assert.Equal("PARAMÈTRES", g.Text("txtBtnOptions"));
        Assert.Equal("Volume des effets", g.Text("txtEffVol"));
        Assert.Equal("Trouver le résultat", g.Text("drdownGTypeCaption"));
        Assert.Equal("200 points pour gagner", g.Text("drdGameModeCaption"));
        Assert.Equal(6, g.scene.Get<Dropdown>("drdGameMode").options.Count);
    }

    [Fact]
    public void SavedSettings_DefaultsOnFirstLaunch_ExitSaves_NextLaunchLoads()
    {
        using Game first = new Game().SkipIntro();
        // Defaults are written on first launch. The changed settings stay out of the file until
        // btnExit saves them, and a second Game on that file loads them: index 1 is Russian and
        // mode 5 is one cycle.
        Assert.Contains("Speed=2", File.ReadAllLines(first.prefsFile));
        first.Settings("sldSpeed 7", "tglShuffle false", "drdLangLocal 1", "sldGVolume 0.25", "drdGameMode 5");
        Assert.Contains("Speed=2", File.ReadAllLines(first.prefsFile));
        first.Run("click btnExit");
        using Game next = new Game(first.prefsFile).SkipIntro();
        Assert.Equal(7f, next.scene.Get<Slider>("sldSpeed").value);
        Assert.False(next.scene.Get<Toggle>("tglShuffle").isOn);
        Assert.Equal("НОВАЯ ИГРА", next.Text("btnNGameText"));
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal("Один цикл", next.Text("drdGameModeCaption"));
    }

    [Fact]
    public void HelpAndAbout_ToggleAndLockTheMenu_OkOrEscapeClose()
    {
        using Game g = new Game().SkipIntro();
        // F1 shows help and locks the menu, and btnAbout toggles the about panel. btnHelpClose
        // closes both and unlocks the menu, and Escape closes help without quitting.
        g.Run("press F1");
        Assert.StartsWith("To start the game", g.Text("txtHelp"));
        Assert.True(g.Shown("txtHelp"));
        Assert.False(g.scene.Get<Button>("BtnNewGame").interactable || g.scene.Get<Button>("btnOptions").interactable);
        g.Run("click btnAbout");
        Assert.True(g.Shown("pnlAbout"));
        g.Run("click btnAbout");
        Assert.False(g.Shown("pnlAbout"));
        g.Run("click btnAbout");
        g.Run("click btnHelpClose");
        Assert.False(g.Shown("pnlHelp") || g.Shown("pnlAbout"));
        Assert.True(g.scene.Get<Button>("BtnNewGame").interactable && g.scene.Get<Button>("btnOptions").interactable);
        g.Run("click btnHelp");
        g.Run("press Escape");
        Assert.False(g.Shown("pnlHelp") || g.host.quit);
    }

    [Fact]
    public void Exit_EscapeAtTheMenuSavesAndQuits()
    {
        using Game g = new Game().SkipIntro().Settings("sldSpeed 9");
        // At the menu, unlike in help or the intro, Escape quits and saves the settings, here
        // Speed=9.
        g.Run("press Escape");
        Assert.True(g.host.quit);
        Assert.Contains("Speed=9", File.ReadAllLines(g.prefsFile));
    }

    [Fact]
    public void BoxEffects_FadeFlashAndAlpha_DrivenByTheFrameLoop()
    {
        using Game g = new Game().SkipIntro();
        // The first box of the demo field's first cell, driven directly. FadeIn starts at 0, is at
        // 0.5 after 1 s and is opaque after 2.1 s.
        BoxCtrl box = g.scene.defGField.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<BoxCtrl>();
        SpriteRenderer sprite = box.GetComponent<SpriteRenderer>();
        box.FadeIn();
        Assert.Equal(0f, sprite.color.a);
        g.host.Wait(1);
        Assert.Equal(0.5, sprite.color.a, 2);
        g.host.Wait(1.1f);
        Assert.True(box.IsOpaque());
        // FadeOut(1) leaves about half the alpha after 0.5 s; then SetAlpha 0.3 plus IncAlpha 0.2
        // gives 0.5.
        box.FadeOut(1);
        g.host.Wait(0.5f);
        Assert.Equal(0.5, sprite.color.a, 1);
        box.SetAlpha(0.3f);
        box.IncAlpha(0.2f);
        Assert.Equal(0.5, sprite.color.a, 3);
        Assert.False(box.IsOpaque());
        // Flashing(1) from alpha 0.5 is at 0.75 after 0.5 s and back at exactly 1 after 1.1 s.
        box.Flashing(1);
        g.host.Wait(0.5f);
        Assert.Equal(0.75, sprite.color.a, 2);
        g.host.Wait(0.6f);
        Assert.Equal(1f, sprite.color.a);
    }
}
