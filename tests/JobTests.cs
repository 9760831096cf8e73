/*
 * Plays the game end to end, one scenario per test. Each test starts a fresh game through Launch
 * and feeds it the same text commands the console loop takes (swipe, press, wait, back) through
 * Game.Do. It then checks named scene objects, saved PlayerPrefs and the lines collected in
 * Engine.Reports. Tests run one at a time because they share static state:
 * GameController.GameState, SpinnerControl's counters, PlayerPrefs and Engine.Reports. Launch sets
 * prefs before the game starts, so the game reads them during its launch, and clears the reports
 * afterwards, so a test sees only what its own actions emitted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of JOBS.md, through the scene that the example lays out, driven as the example drives it.
public class JobTests
{
    // A new phone: an empty data folder, prefs that the test sets before the launch, and the launch.
    internal static Game Launch(Action setPrefs = null, string dataPath = null)
    {
        // Each game gets a new random folder unless a path is passed in. Reusing a path, as the
        // unlock test does, lets a second launch see what the first one saved.
        var game = new Game(dataPath ?? Path.Combine(Path.GetTempPath(), "fidget-test-" + Guid.NewGuid()));
        SpinnerControl.angularVelocity = 0; // a static that only a new process resets
        setPrefs?.Invoke();
        game.Launch();
        // Clearing here drops anything the launch itself reported, so assertions on Reports cover
        // only the test's own actions.
        Engine.Reports.Clear();
        return game;
    }

    /// <summary>
    /// Get returns null for a name that is not in the scene, so this throws if the text object is
    /// missing.
    /// </summary>
    internal static string Text(Game game, string name) => game.Get<Text>(name).text;
    internal static void Do(Game game, params string[] lines) { foreach (var line in lines) game.Do(line); }

    [Fact]
    public void StartsWithTheHostsParameters()
    {
        // The launch reads these prefs, so 1500 coins shows as "1.5k" and MULTIPLIER 1 shows as
        // "x2".
        var game = Launch(() => { PlayerPrefs.SetInt("COINS", 1500); PlayerPrefs.SetInt("MULTIPLIER", 1); });
        Assert.Equal(GameController.State.GAME, GameController.GameState);
        Assert.Equal("1.5k", Text(game, "CoinsText"));
        Assert.Equal("x2", Text(game, "MultiplierText"));
        Assert.Equal("swipes left: 5", Text(game, "SwipesLeftText"));
        Assert.Equal("end spinning", Text(game, "EndSpinningText"));
        Assert.Equal("#212121", Game.Hex(game.Get<Text>("CoinsText").color));
        Assert.Equal("#FFFFFF", Game.Hex(game.Get<Text>("SwipesLeftText").color));
        Assert.Equal("#1E88E5", Game.Hex(game.Get<Image>("SpinnerShopButton").color));
        Assert.Contains("spinner: spinner0.png | background: background.png", game.Screen());
    }

    [Fact]
    public void ABadColourIsRefused()
    {
        var game = new Game(Path.Combine(Path.GetTempPath(), "fidget-test-" + Guid.NewGuid()));
        // Deleting one digit leaves a five-digit colour string. The game is launched by hand
        // because the parameters must be edited after construction but before Launch.
        game.activity.parameters = game.activity.parameters.Replace("#43A047", "#43A04");
        game.Launch();
        // The refused colour is not thrown out of Launch: it shows up on the screen as a host
        // exception line.
        Assert.Contains("host: exception: Invalid color string!", game.Screen());
    }

    [Fact]
    public void ASwipeSpinsTheSpinner()
    {
        var game = Launch();
        game.Do("swipe 400");
        var body = game.Get<Rigidbody2D>("SpinnerImage");
        // At speed level 1 the expected velocity is 400 × (3 + 1/70) ≈ 1205.71, checked to 2
        // decimal places. At grease level 1 the expected drag is 0.5 × 0.97 = 0.485.
        Assert.Equal(400 * (3 + 1 / 70f), body.angularVelocity, 2); // speed level 1
        Assert.Equal(0.5f * (1 - 3 / 100f), body.angularDrag, 4); // grease level 1
        Assert.Equal("swipes left: 4", Text(game, "SwipesLeftText"));
        game.Do("wait 2");
        Assert.True(SpinnerControl.angularVelocity > 0 && SpinnerControl.spinCounter > 0);
        // The speedometer shows the velocity of the previous frame, so a tolerance of 1.0 is
        // allowed instead of an exact match.
        Assert.Equal(SpinnerControl.angularVelocity, int.Parse(Text(game, "SpeedometerText").Replace(" /min", "")), 1.0); // a frame behind
        Assert.Equal("spins : " + SpinnerControl.spinCounter, Text(game, "SpinsText"));
        // A first game has no earlier best, so the best-spin pref equals this game's count.
        Assert.Equal(SpinnerControl.spinCounter, PlayerPrefs.GetInt("BESTSPINAMOUNT"));
    }

    [Fact]
    public void GameOverThenCollect()
    {
        var game = Launch();
        // Five swipes use up all five, and 20 seconds of waiting let the spinner stop, which ends
        // the game.
        Do(game, "swipe 100", "swipe 100", "swipe 100", "swipe 100", "swipe 100", "wait 20");
        int spins = int.Parse(Text(game, "SpinsAmountText"));
        Assert.Equal(1, game.Get<CanvasGroup>("GAMEOVER_CG").alpha);
        Assert.Equal(GameController.State.GAMEOVER, GameController.GameState);
        Assert.Equal("" + spins, Text(game, "CoinsToCollectText"));
        // The coins are saved as soon as the game is over, before Collect is pressed.
        Assert.Equal(spins, PlayerPrefs.GetInt("COINS"));
        game.Do("press Collect");
        Assert.Equal(0, game.Get<CanvasGroup>("GAMEOVER_CG").alpha);
        // Collect hides the game-over panel and restores the full five swipes.
        Assert.Equal("swipes left: 5", Text(game, "SwipesLeftText"));
        Assert.Equal("" + spins, Text(game, "CoinsText"));
    }

    [Fact]
    public void AFullMultiplierBarDoublesTheReward()
    {
        var game = Launch();
        // Four swipes of 500 fill the multiplier bar to exactly 1, and its label changes to
        // "upgrade !".
        Do(game, "swipe 500", "swipe 500", "swipe 500", "swipe 500", "wait 4");
        Assert.Equal(1, game.Get<Image>("MultiplierImage").fillAmount);
        Assert.Equal("upgrade !", Text(game, "UpgradeFillAmountText"));
        Do(game, "swipe 500", "wait 20");
        int spins = int.Parse(Text(game, "SpinsAmountText"));
        // The full bar raises MULTIPLIER from its default to 1. The reward at game over is then
        // doubled, so COINS is spins × 2.
        Assert.Equal(1, PlayerPrefs.GetInt("MULTIPLIER"));
        Assert.Equal("x2", Text(game, "MultiplierGameoverText"));
        Assert.Equal(spins * 2, PlayerPrefs.GetInt("COINS"));
    }

    [Fact]
    public void EndSpinningBrakesAndShowsAnAd()
    {
        var game = Launch();
        // After the swipes run out, one press leaves the button active. The second press below is
        // the one that shows the ad.
        Do(game, "swipe 400", "swipe 400", "swipe 400", "swipe 400", "swipe 400", "press EndSpinningButton");
        Assert.True(game.scene["EndSpinningButton"].activeSelf);
        game.Do("press EndSpinningButton");
        Assert.Contains("interstitial ad", Engine.Reports);
        game.Do("wait 1");
        Assert.Equal(GameController.State.GAMEOVER, GameController.GameState);
    }

    [Fact]
    public void TheShopPanelSlidesOpenAndClosed()
    {
        var game = Launch();
        // Each tab is paired with the only panel that should be visible after pressing it and with
        // the colour the shop panel takes on.
        foreach (var (tab, panel, colour) in new[] { ("SpinnerShopButton", "SPINNERS_CG", "#1E88E5"), ("SpeedShopButton", "SPEED_CG", "#43A047"),
            ("GreaseShopButton", "GREASE_CG", "#43A047"), ("RestlessShopButton", "RESTLESS_CG", "#43A047"), ("SettingsShopButton", "SETTINGS_CG", "#8E24AA") })
        {
            game.Do("press " + tab);
            Assert.Equal(new[] { panel }, new[] { "SPINNERS_CG", "SPEED_CG", "GREASE_CG", "RESTLESS_CG", "SETTINGS_CG" }.Where(cg => game.Get<CanvasGroup>(cg).alpha == 1));
            Assert.Equal(colour, Game.Hex(game.Get<Image>("ShopPanel").color));
        }
        // Five tab presses produce a single open sound: only the press that opens the shop plays
        // it, not the switches between tabs.
        Assert.Equal(new[] { "sound OpenShopPanelSound" }, Engine.Reports);
        Do(game, "wait 1", "swipe 400");
        // After a second the panel has slid up to y = 640. A swipe made while it is open does not
        // use up a swipe.
        Assert.Equal(640, game.scene["ShopPanel"].transform.position.y);
        Assert.True(game.Get<Image>("BackToGameImage").raycastTarget);
        Assert.Equal("swipes left: 5", Text(game, "SwipesLeftText"));
        Do(game, "press BackToGameImage", "wait 1", "swipe 400");
        // Going back slides the panel down to -640, and the next swipe counts again, leaving 4.
        Assert.Equal(-640, game.scene["ShopPanel"].transform.position.y);
        Assert.Equal("swipes left: 4", Text(game, "SwipesLeftText"));
    }

    [Fact]
    public void AnUpgradeIsBoughtWithEnoughCoinsOnly()
    {
        var game = Launch(() => PlayerPrefs.SetInt("COINS", 40));
        Do(game, "press SpeedShopButton", "press PurchaseSpeedButton");
        // One speed upgrade costs 10 of the 40 coins and raises the level to 2. The next one costs
        // 60, so the second press below, with only 30 coins, changes nothing.
        Assert.Equal(30, PlayerPrefs.GetInt("COINS"));
        Assert.Equal(2, PlayerPrefs.GetInt("SPEEDLEVEL"));
        Assert.Equal("spinner speeder (2)", Text(game, "SpeedLevelText"));
        Assert.Equal(new[] { "3", "6", "60" }, new[] { "ActualSpeedText", "UpgradeSpeedText", "UpgradeSpeedPriceText" }.Select(t => Text(game, t)));
        Assert.Contains("sound PurchaseUpgradeSound", Engine.Reports);
        game.Do("press PurchaseSpeedButton");
        Assert.Equal(30, PlayerPrefs.GetInt("COINS"));
        Assert.Equal(2, PlayerPrefs.GetInt("SPEEDLEVEL"));
    }

    [Fact]
    public void AnAffordableUpgradesArrowMovesAfterAGameOver()
    {
        var game = Launch();
        var arrow = game.scene["SpeedArrow"].transform;
        Assert.Equal(0, game.Get<Image>("SpeedArrow").color.a);
        Do(game, "swipe 150", "swipe 150", "swipe 150", "swipe 150", "wait 4", "swipe 150", "wait 20");
        // With 10 to 29 coins, speed and restless can be afforded but grease cannot. The alphas
        // below are therefore expected to be 1, 0 and 1.
        Assert.InRange(PlayerPrefs.GetInt("COINS"), 10, 29); // speed and restless cost 10, grease 30
        float y = arrow.position.y;
        game.Do("wait 0.1");
        // An affordable upgrade's arrow keeps moving, so its y position changes within 0.1
        // seconds.
        Assert.NotEqual(y, arrow.position.y);
        Assert.Equal(new[] { 1f, 0, 1 }, new[] { "SpeedArrow", "GreaseArrow", "RestlessArrow" }.Select(a => game.Get<Image>(a).color.a));
    }

    [Fact]
    public void TheNextSpinnerIsUnlockedWhenTheLevelBarIsFull()
    {
        string data = Path.Combine(Path.GetTempPath(), "fidget-test-" + Guid.NewGuid());
        // A level bar saved as full means the launch starts at spinner level 2.
        var game = Launch(() => PlayerPrefs.SetFloat("SPINNERFILLAMOUNT", 1), data);
        Assert.Equal(2, SpinnerShopManager.spinnerLevel);
        // The button is sampled three times, 0.25 seconds apart, so that both colours of its
        // alternation are caught.
        var colours = Enumerable.Range(0, 3).Select(_ => { game.Do("wait 0.25"); return Game.Hex(game.Get<Image>("SpinnerShopButton").color); }).ToList();
        Assert.Contains("#00A0FF", colours);
        Assert.Contains("#FF8200", colours);
        // Buy2 leaves spinner0 in place. Buy1 then switches to spinner1, empties the level bar and
        // saves SPINNERUNLOCKED1.
        Do(game, "press SpinnerShopButton", "press Buy2");
        Assert.Contains("spinner: spinner0.png", game.Screen());
        game.Do("press Buy1");
        Assert.Contains("spinner: spinner1.png", game.Screen());
        Assert.Equal(0, game.Get<Image>("LevelFillImage").fillAmount);
        Assert.Equal(1, PlayerPrefs.GetInt("SPINNERUNLOCKED1"));
        game.Do("press Spinner2");
        Assert.Contains("spinner: spinner2.png", game.Screen());
        // Relaunching on the same folder checks that the unlock was saved: the Buy1 button is gone
        // and Buy2 is still there.
        game = Launch(null, data);
        Assert.Null(game.Get<Button>("Buy1"));
        Assert.NotNull(game.Get<Button>("Buy2"));
    }

    [Fact]
    public void OfflineEarningsAreOfferedAndCollected()
    {
        var game = Launch(() => { PlayerPrefs.SetInt("COINS", 5); PlayerPrefs.SetString("EXITDATETIME", DateTime.Now.AddMinutes(-30).ToBinary().ToString()); });
        Assert.Equal(1, game.Get<CanvasGroup>("EARNINGPANEL_CG").alpha);
        // Thirty minutes away at the default restless level earns 30 coins, added to the 5 already
        // held for 35.
        Assert.Equal("30", Text(game, "CoinsEarnedOfflineText"));
        game.Do("swipe 400");
        // While the earnings panel is open, a swipe does not use up a swipe.
        Assert.Equal("swipes left: 5", Text(game, "SwipesLeftText"));
        Do(game, "press CollectCoins", "wait 1", "swipe 400");
        Assert.Equal(35, PlayerPrefs.GetInt("COINS"));
        Assert.Equal("swipes left: 4", Text(game, "SwipesLeftText"));
        Assert.Equal(0, game.Get<CanvasGroup>("EARNINGPANEL_CG").alpha);
    }

    [Fact]
    public void AFirstLaunchHasNoOfflinePanelAndBackSavesTheExitTime()
    {
        var game = Launch();
        Assert.Equal(0, game.Get<CanvasGroup>("EARNINGPANEL_CG").alpha);
        // Setting the exit time to an empty string first proves that the value read back below was
        // written by the back action.
        PlayerPrefs.SetString("EXITDATETIME", "");
        game.Do("back");
        Assert.True(Engine.quit);
        Assert.InRange(DateTime.Now - DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("EXITDATETIME"))), TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void AScreenshotIsSharedOnce()
    {
        var game = Launch();
        // Share is pressed twice, yet only one intent and one png file result, and the shop panel
        // closes.
        Do(game, "press SettingsShopButton", "wait 1", "press ShareImage", "press ShareImage", "wait 2");
        Assert.Equal(-640, game.scene["ShopPanel"].transform.position.y);
        var intent = Assert.Single(Engine.Reports, r => r.StartsWith("intent "));
        var png = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"));
        Assert.StartsWith("intent android.intent.action.SEND image/jpeg android.intent.extra.STREAM=file://" + png, intent);
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        var game = Launch();
        Do(game, "press SettingsShopButton", "press RateImage");
        Assert.Contains("open URL https://play.google.com/store/apps/details?id=com.example.fidgetspinner", Engine.Reports);
    }

    [Fact]
    public void SoundOffSilencesTheGame()
    {
        var game = Launch();
        Do(game, "press SettingsShopButton", "wait 1", "press SoundImage");
        // Clearing here drops the reports from opening the settings and toggling the sound.
        Engine.Reports.Clear();
        game.Do("press BackToGameImage");
        Assert.Equal("SoundOFFSprite", game.Get<Image>("SoundImage").sprite.name);
        Assert.False(game.scene["SoundGameObject"].activeSelf);
        // With the sound off, closing the shop reports nothing and SoundGameObject is inactive.
        Assert.Empty(Engine.Reports);
        Do(game, "wait 1", "press SettingsShopButton", "wait 1", "press SoundImage", "press BackToGameImage");
        Assert.Equal("SoundONSprite", game.Get<Image>("SoundImage").sprite.name);
        // The whole sequence of reopening the shop and turning the sound back on leaves exactly
        // one report.
        Assert.Equal(new[] { "sound OpenShopPanelSound" }, Engine.Reports);
    }
}
