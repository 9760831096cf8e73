/*
 * Pays coins for time spent away from the game. The current time is saved as a DateTime binary
 * every minute, on Escape and on quit. At start the gap to the saved time becomes whole minutes,
 * and a positive gap opens a panel whose coins CollectCoins adds to GameController.COINS.
 */
using UnityEngine;
using System;

public class RestlessEarningManager : MonoBehaviour {

    #region "Managers"
    [Header("Managers")]
    public GameController GC;
    public PlayerPrefsManager PPM;
    public TextManager TM;
    #endregion

    #region "Canvas Group"
    [Header("Canvas Group")]
    public CanvasGroup EARNINGPANEL_CG;
    #endregion

    #region "Settings"
    [Header("Settings")]
    public int maxEarnedCoins;
    #endregion

    private DateTime exitDateTime;
    private DateTime backDateTime;
    private int minutesElapsed;
    private int coinsEarned;

    public static bool offlineEarningPanelActive;

    private void Start() {
        backDateTime = DateTime.Now;
        long exitTimeBinary;
        // With no parsable saved time, as on first launch, the exit time is taken as now, giving 0
        // minutes and no panel; a clock set backwards gives a negative gap and likewise no panel.
        if (!long.TryParse (PPM.LoadExitTime (), out exitTimeBinary)) {
            exitTimeBinary = backDateTime.ToBinary ();
        }
        exitDateTime = DateTime.FromBinary (exitTimeBinary);

        TimeSpan difference = backDateTime.Subtract(exitDateTime);
        minutesElapsed = (int)difference.TotalMinutes;
        if (minutesElapsed > 0) {
            Invoke ("ShowOfflinePanel", 1.0f);
            // Set at once although the panel appears 1 s later; EnableSpinning clears it 0.2 s
            // after collecting.
            offlineEarningPanelActive = true;
        } else {
            offlineEarningPanelActive = false;
            GC.DisableCG (EARNINGPANEL_CG);
        }

        // Saving starts after 1 s and repeats every minute, so a run that ends without
        // OnApplicationQuit loses at most about a minute.
        InvokeRepeating ("SaveTimeEachMinute", 1.0f, 60.0f);
        
    }

    private void ShowOfflinePanel() {
        GC.EnableCG (EARNINGPANEL_CG);

        // Pay is restlessMultiplier per minute, capped: multiplier 2 and 90 minutes give 180, cut
        // to 100 if maxEarnedCoins is 100.
        coinsEarned = (UpgradeManager.restlessMultiplier * minutesElapsed < maxEarnedCoins ? UpgradeManager.restlessMultiplier * minutesElapsed : maxEarnedCoins);
        TM.UpdateOfflinePanelTexts (coinsEarned);
    }

    public void CollectCoins() {
        GC.DisableCG (EARNINGPANEL_CG);
        GameController.COINS += coinsEarned;
        PPM.SaveCoinsAmount (GameController.COINS);


        // The time after collecting earnings
        exitDateTime = DateTime.Now;
        PPM.SaveExitTime (exitDateTime.ToBinary().ToString ());

        TM.UpdateGameTexts ();
        Invoke ("EnableSpinning", 0.2f);
    }

    private void SaveTimeEachMinute() {
        exitDateTime = DateTime.Now;
        PPM.SaveExitTime (exitDateTime.ToBinary().ToString ());
    }

    private void EnableSpinning() {
        offlineEarningPanelActive = false;
    }

    void Update() {
        // Maybe Close button on android device is pressed
        if (Input.GetKeyDown (KeyCode.Escape)) {
            exitDateTime = DateTime.Now;
            PPM.SaveExitTime (exitDateTime.ToBinary ().ToString ());
            Application.Quit ();
        }
    }

    private void SaveDateTime() {
        exitDateTime = DateTime.Now;
        PPM.SaveExitTime (exitDateTime.ToBinary().ToString ());
    }

    void OnApplicationQuit() {
        exitDateTime = DateTime.Now;
        PPM.SaveExitTime (exitDateTime.ToBinary().ToString ());
    }
}
