/*
 * Wraps PlayerPrefs behind one load and save method per stored value, each pair sharing a fixed
 * key, so the other scripts never spell the keys themselves. Reading a key that was never written
 * returns the PlayerPrefs defaults: 0, 0f or an empty string.
 */
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour {

    #region "METODS FOR PLAYERPREFS FOR GameController Script"
    public int LoadCoinsAmount () {
        return PlayerPrefs.GetInt ("COINS");
    }

    public void SaveCoinsAmount(int coins) {
        PlayerPrefs.SetInt ("COINS", coins);
    }

    /// <summary>
    /// Returns 0 when nothing was saved, which makes the first multiplier bar 25 spins long.
    /// </summary>
    public int LoadMultiplierValue () {
        return PlayerPrefs.GetInt ("MULTIPLIER");
    }

    public void SaveMultiplierValue(int m) {
        PlayerPrefs.SetInt ("MULTIPLIER", m);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR SpinnerControl Script"
    public int LoadBestSpinAmount() {
        return PlayerPrefs.GetInt ("BESTSPINAMOUNT");
    }

    public void SaveBestSpinAmount (int b) {
        PlayerPrefs.SetInt ("BESTSPINAMOUNT", b);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR SpinnerShopManager Script"
    /// <summary>
    /// Each spinner has its own key, with the index appended to the name: index 3 reads
    /// SPINNERUNLOCKED3; 1 means unlocked, 0 means never saved.
    /// </summary>
    public int LoadSpinnerUnlocked(int index) {
        return PlayerPrefs.GetInt ("SPINNERUNLOCKED" + index);
    }

    /// <summary>
    /// Always writes 1; no method here writes 0 back, so an unlock is not undone through this
    /// class.
    /// </summary>
    public void SaveSpinnerUnlocked(int index) {
        PlayerPrefs.SetInt ("SPINNERUNLOCKED" + index, 1);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR SpinnerShopManager Script"
    public int LoadSpinnerLevel() {
        return PlayerPrefs.GetInt ("SPINNERLEVEL");
    }

    public void SaveSpinnerLevel(int level) {
        PlayerPrefs.SetInt ("SPINNERLEVEL", level);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR Upgrade Manager Script"
    public void SaveSpinnerLevelFillAmount(float fillAmount) {
        PlayerPrefs.SetFloat ("SPINNERFILLAMOUNT", fillAmount);
    }

    public float LoadSpinnerLevelFillAmount() {
        return PlayerPrefs.GetFloat ("SPINNERFILLAMOUNT");
    }

    public int LoadSpeedLevel() {
        return PlayerPrefs.GetInt ("SPEEDLEVEL");
    }

    public void SaveSpeedLevel(int s) {
        PlayerPrefs.SetInt ("SPEEDLEVEL", s);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR Upgrade Manager Script"
    public int LoadGreaseLevel() {
        return PlayerPrefs.GetInt ("GREASELEVEL");
    }

    public void SaveGreaseLevel(int s) {
        PlayerPrefs.SetInt ("GREASELEVEL", s);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR Upgrade Manager Script"
    public int LoadRestlessLevel() {
        return PlayerPrefs.GetInt ("RESTLESSLEVEL");
    }

    public void SaveRestlessLevel(int s) {
        PlayerPrefs.SetInt ("RESTLESSLEVEL", s);
    }
    #endregion

    #region "METODS FOR PLAYERPREFS FOR Restless Earnings Script"
    /// <summary>
    /// Holds the string form of DateTime.ToBinary; RestlessEarningManager parses it back with
    /// long.TryParse, which is where the empty result on first launch is handled.
    /// </summary>
    public void SaveExitTime(string T) {
        PlayerPrefs.SetString ("EXITDATETIME", T);
    }

    public string LoadExitTime() {
        return PlayerPrefs.GetString ("EXITDATETIME");
    }
    #endregion
}
