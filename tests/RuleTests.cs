/*
 * Pins down the numbers behind the scenarios: upgrade values and prices at given levels, the floor
 * on spin drag, the cap on offline earnings, the multiplier bar's target and a Buy on an empty
 * slot. Each test uses JobTests.Launch with prefs set before launch and reads the results from the
 * scene or from PlayerPrefs.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the jobs rest on, each branch once.
public class RuleTests
{
    [Fact]
    public void UpgradeMultipliersAndPricesFollowTheLevels()
    {
        var game = JobTests.Launch(() => { PlayerPrefs.SetInt("SPEEDLEVEL", 10); PlayerPrefs.SetInt("GREASELEVEL", 4); PlayerPrefs.SetInt("RESTLESSLEVEL", 2); });
        // The values come in triples of current value, next value and price: speed level 10 gives
        // 55, 66 and 5.5k; grease level 4 gives 12, 15 and 480; restless level 2 gives 3, 6 and
        // 60.
        Assert.Equal(new[] { "55", "66", "5.5k", "12", "15", "480", "3", "6", "60" },
            new[] { "ActualSpeedText", "UpgradeSpeedText", "UpgradeSpeedPriceText", "ActualGreaseText", "UpgradeGreaseText", "UpgradeGreasePriceText",
                "ActualRestlessText", "UpgradeRestlessText", "UpgradeRestlessPriceText" }.Select(t => JobTests.Text(game, t)));
        // The offline rate shown matches the current restless value, 3.
        Assert.Equal("earn 3 coins each minute offline", JobTests.Text(game, "EarnEachMinuteText"));
    }

    [Fact]
    public void UpgradesSetTheSpinAndTheDragHasAFloor()
    {
        var game = JobTests.Launch(() => { PlayerPrefs.SetInt("SPEEDLEVEL", 3); PlayerPrefs.SetInt("GREASELEVEL", 40); });
        game.Do("swipe 400");
        var body = game.Get<Rigidbody2D>("SpinnerImage");
        // Speed level 3 gives 400 × (3 + 6/70) ≈ 1234.29. Grease level 40 is expected to hold the
        // drag at exactly 0.05 rather than let it fall lower.
        Assert.Equal(400 * (3 + 6 / 70f), body.angularVelocity, 2);
        Assert.Equal(0.05f, body.angularDrag);
    }

    [Fact]
    public void OfflineEarningsAreCapped()
    {
        var game = JobTests.Launch(() => { PlayerPrefs.SetInt("RESTLESSLEVEL", 10); PlayerPrefs.SetString("EXITDATETIME", DateTime.Now.AddMinutes(-30).ToBinary().ToString()); });
        Assert.Equal("1k", JobTests.Text(game, "CoinsEarnedOfflineText")); // 55 coins × 30 minutes, at most 1000
        game.Do("press CollectCoins");
        // Collecting adds the capped 1000, not 1650.
        Assert.Equal(1000, PlayerPrefs.GetInt("COINS"));
    }

    [Fact]
    public void TheMultiplierBarWantsTwiceTheSpinsAtTheNextMultiplier()
    {
        var game = JobTests.Launch(() => PlayerPrefs.SetInt("MULTIPLIER", 1));
        JobTests.Do(game, "swipe 400", "wait 15");
        Assert.True(SpinnerControl.spinCounter > 0);
        // At MULTIPLIER 1 the bar fills at spinCounter / 50, so 25 spins would show it half full.
        Assert.Equal(SpinnerControl.spinCounter / 50f, game.Get<Image>("MultiplierImage").fillAmount);
    }

    [Fact]
    public void BuyingASlotWithNoSpinnerEmptiesTheLevelBar()
    {
        var game = JobTests.Launch(() => PlayerPrefs.SetFloat("SPINNERFILLAMOUNT", 0.5f));
        // Buy3 is pressed on a slot that holds no spinner. The level bar still empties, but the
        // spinner level stays at 1.
        JobTests.Do(game, "press SpinnerShopButton", "press Buy3");
        Assert.Equal(0, game.Get<Image>("LevelFillImage").fillAmount);
        Assert.Equal(1, SpinnerShopManager.spinnerLevel);
    }
}
