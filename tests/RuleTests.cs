// The game's rules: misses, scoring, winning by points, the line range and the
// first-launch language.
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that drive a Game harness through settings strings, key presses and box drops, then check
/// the shown texts and the children of the game field. They cover losing by misses in mode 5 and in
/// points mode, scoring only from the bottom line, winning at the points target, the ordering of
/// the line-range dropdowns and the first-launch language.
/// </summary>
public class RuleTests
{
    [Fact]
    public void OneCycle_MissResetsTheLine_SecondMissLoses()
    {
        using Game g = new Game().SkipIntro().Settings("drdGameMode 5", "drdwnLTo 1");
        g.Run("press F2");
        g.Drop();
        g.Drop(false);
        // One miss in mode 5 shows the error counter and empties the player's boxes.
        Assert.Equal("Errors: 1", g.Text("eCountText"));
        Assert.True(g.Shown("eCountText"));
        Assert.Empty(g.ShownPlayerBoxes(0));
        Assert.Contains("audioResetLine", g.Run("show"));
        // A second miss in the same game loses.
        g.Drop(false);
        Assert.Equal("The game is lost", g.Text("txtMsg"));
        Assert.Equal("NEW GAME", g.Text("btnNGameText"));
    }

    [Fact]
    public void PointsMode_MissStacksThePenaltyLineOnTop_SixthMissLoses()
    {
        using Game g = new Game().SkipIntro();
        g.Run("press F2");
        // The penalty line is named after the missed cell's sibling index, such as "line3(Clone)".
        int missedCell = g.NextBox().parent.GetSiblingIndex();
        g.Drop(false);
        Transform field = g.scene.gameField.transform;
        // Each miss adds one child to the field: after five misses, 8 + 5 = 13.
        Assert.Equal(9, field.childCount);
        Assert.Equal("line" + missedCell + "(Clone)", field.GetChild(1).gameObject.name);
        // Play continues in the penalty line, which is stacked at child index 1.
        Assert.Equal(field.GetChild(1), g.NextBox().parent.parent);
        for (int miss = 2; miss <= 5; miss++)
        {
            g.Drop(false);
        }
        Assert.Equal(13, field.childCount);
        // Five misses still leave the game running; the sixth ends it.
        Assert.False(g.Shown("pnlMsg"));
        g.Drop(false);
        Assert.Equal("The game is lost", g.Text("txtMsg"));
    }

    [Fact]
    public void PointsMode_OnlyTheBottomLineScores()
    {
        using Game g = new Game().SkipIntro();
        g.Run("press F2");
        g.Drop(false);
        g.SolveLine();
        // Solving the stacked penalty line scores nothing.
        Assert.Equal("Score: 0 / 200", g.Text("txtScore"));
        g.host.Wait(0.1f);
        // After 0.1 s the solved penalty line is gone, leaving 8 children.
        Assert.Equal(8, g.scene.gameField.transform.childCount);
        g.SolveLine();
        Assert.Equal("Score: 10 / 200", g.Text("txtScore"));
    }

    [Fact]
    public void PointsMode_ReachingTheTargetWins()
    {
        using Game g = new Game().SkipIntro().Settings("drdGameMode 0");
        g.Run("press F2");
        // At 10 points per line, nine lines give 90, and the tenth reaches 100 and wins.
        for (int line = 0; line < 9; line++)
        {
            g.SolveLine();
        }
        Assert.False(g.Shown("pnlMsg"));
        g.SolveLine();
        Assert.StartsWith("The game is won!", g.Text("txtMsg"));
        Assert.Contains("Score: 100", g.Text("txtMsg"));
    }

    [Fact]
    public void LinesFromAndTo_StayInOrderBothWays()
    {
        using Game g = new Game().SkipIntro().Settings("drdwnLTo 2", "drdwnLFrom 5");
        // Setting "From" above "To" raises "To" to match, and lowering "To" lowers "From".
        Assert.Equal(5, g.scene.Get<UnityEngine.UI.Dropdown>("drdwnLTo").value);
        g.Settings("drdwnLTo 3");
        Assert.Equal(3, g.scene.Get<UnityEngine.UI.Dropdown>("drdwnLFrom").value);
    }

    /// <summary>
    /// Locales with no listed translation, such as ja_JP, show English.
    /// </summary>
    [Theory]
    [InlineData("ru_RU.UTF-8", "НОВАЯ ИГРА")]
    [InlineData("be_BY.UTF-8", "НОВАЯ ИГРА")]
    [InlineData("uk_UA.UTF-8", "НОВАЯ ИГРА")]
    [InlineData("fr_FR.UTF-8", "NOUVEAU JEU")]
    [InlineData("es_ES.UTF-8", "NUEVO JUEGO")]
    [InlineData("pt_BR.UTF-8", "NUEVO JUEGO")]
    [InlineData("ja_JP.UTF-8", "NEW GAME")]
    public void FirstLaunchLanguage_FromTheSystemLocale(string lang, string newGame)
    {
        using Game g = new Game(lang: lang).SkipIntro();
        Assert.Equal(newGame, g.Text("btnNGameText"));
    }
}
