/*
 * Runs the spinner game's round cycle and its top-level screens. Setup starts when loadParams
 * receives a JSON string: it fills Global.settings, lets the shop, text and upgrade managers read
 * it, then initGame loads the spinner and background images from the Android activity and restores
 * coins and multiplier. Each round goes SetGame, then spinning fills the multiplier bar in Update,
 * then SetGameover pays coins and may raise the multiplier. GameState, COINS and multiplier are
 * static, so other scripts share them.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public enum State { GAME, GAMEOVER, SHOP };
    public static State GameState;

    public Image SpinnerImage;
    public Image BackgroundImage;

    // Managers
    [Header("Managers")]
    public TextManager TM;
    public PlayerPrefsManager PPM;
    public ShopManager SM;
    public UpgradeManager UM;
    public AdManager AM;

    // Canvas Groups
    [Header("Canvas Groups")]
    public CanvasGroup GAMEOVER_CG;
    
    // Multipliers
    [Header("Multiplier Management")]
    public static int multiplier;
    public Image MultiplierImage;
    /// <summary>
    /// Spins needed to fill the multiplier bar, 25 * 2^multiplier, set by SetMaxFill.
    /// </summary>
    private float maxFill;

    // Coins
    [Header("Coins Management")]
    public static int COINS;

    // Rate options
    [Header("Rate Options")]
    public string packageName;

    // Sound settings
    [Header("Sound Settings")]
    public GameObject SoundGameObject;
    public Image SoundImage;
    public Sprite SoundONSprite;
    public Sprite SoundOFFSprite;
    private bool soundON;
    public string packagename;
    
    void setPackagename(string _packagename) {
        packagename = _packagename;
    }

    void Start() {

    }

    /// <summary>
    /// The three Global.settings entries must be assigned before the manager init calls, which read
    /// them; initGame runs last so texts and colours exist before the first round.
    /// </summary>
    void loadParams(string jsonData) {

        Global.jsonData = jsonData;
        var jsonNode = JSON.Parse(jsonData);

        Global.settings.allText = jsonNode["allText"];
        Global.settings.appColors = jsonNode["appColors"];
        Global.settings.fidgetSpinners = jsonNode["fidgetSpinners"].AsArray;

        SM.initAppColors();
        TM.init();
        TM.initText ();
        UM.initThemeColors ();

        initGame();
    }

    void initGame () {
        AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

        // Spinner Image
        AndroidJavaObject spinnerJavaObject = currentActivity.Call<AndroidJavaObject> ("getByteArray", 0);
        // The activity returns encoded image bytes; LoadImage replaces the 64x64 placeholder size
        // with the decoded size, so the sprite rect uses tex.width and tex.height, with a centred
        // pivot at 100 pixels per unit.
        byte[] 	spinnerByteImage = AndroidJNIHelper.ConvertFromJNIArray<byte[]> (spinnerJavaObject.GetRawObject ());
        Texture2D tex = new Texture2D (64, 64, TextureFormat.ARGB32, false);
        tex.LoadImage (spinnerByteImage);
        SpinnerImage.sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f), 100.0f);

        // Background Image
        AndroidJavaObject backgroundJavaObject = currentActivity.Call<AndroidJavaObject> ("getBackground");
        byte[] 	backgroundByteImage = AndroidJNIHelper.ConvertFromJNIArray<byte[]> (backgroundJavaObject.GetRawObject ());
        Texture2D backgroundTex = new Texture2D (64, 64, TextureFormat.ARGB32, false);
        backgroundTex.LoadImage (backgroundByteImage);
        BackgroundImage.sprite = Sprite.Create (backgroundTex, new Rect (0.0f, 0.0f, backgroundTex.width, backgroundTex.height), new Vector2 (0.5f, 0.5f), 100.0f);


        COINS = PPM.LoadCoinsAmount ();

        SetGame ();

        // Multiplier
        MultiplierImage.fillAmount = 0.0f;
        // Loaded before SetMaxFill, which derives the bar length from it.
        multiplier = PPM.LoadMultiplierValue ();
        SetMaxFill ();

        TM.HideUpgradeFillAmountText ();

        soundON = true;
    }

    void Update() {
        // Image clamps fillAmount to 0..1, so once spinCounter reaches maxFill it reads exactly 1;
        // with multiplier 0 that takes 25 spins.
        MultiplierImage.fillAmount = SpinnerControl.spinCounter / maxFill;
        if (MultiplierImage.fillAmount == 1.0f) {
            TM.ShowUpgradeFillAmountText ();
        }
    }

    public void SetMaxFill() {
        // Doubles the bar each level: multiplier 0 gives 25, 1 gives 50, 3 gives 200; the value is
        // cut to int before it is stored.
        maxFill = (int)(25 * Mathf.Pow (2, multiplier));
    }

    public void SetNextMultiplier() {
        multiplier++;
        PPM.SaveMultiplierValue (multiplier);
        SetMaxFill ();
        MultiplierImage.fillAmount = 0.0f;
    }

    public void SetGame() {
        GameState = State.GAME;
        DisableCG (GAMEOVER_CG);

        // Clears the previous round's count and game-over flag; spinning is only allowed again 0.5
        // s later through CanSpinAfterSomeTime.
        SpinnerControl.spinCounter = 0;
        SpinnerControl.gameoverSet = false;
        TM.UpdateGameTexts ();

        Invoke ("CanSpinAfterSomeTime", 0.5f);
    }

    void CanSpinAfterSomeTime() {
        SpinnerControl.canSpin = true;
    }

    public void SetGameover() {
        GameState = State.GAMEOVER;
        EnableCG (GAMEOVER_CG);

        AdManager.gameoverCounter++;

        // Raising the multiplier before paying means a full round already earns at the new rate:
        // 25 spins at multiplier 0 move it to 1 and pay 25 * 2 = 50 coins.
        if (MultiplierImage.fillAmount == 1.0f) {
            SetNextMultiplier ();
        }

        TM.UpdateGameoverTexts ();

        COINS += SpinnerControl.spinCounter * (int)Mathf.Pow (2, multiplier);
        PPM.SaveCoinsAmount (COINS);

        UM.CheckIfUpgradeAvailable ();

        TM.HideUpgradeFillAmountText ();

        SM.CloseShopPanelMethod ();

        Invoke ("DisableSpinningAfterSomeTime", 0.3f);
    }

    void DisableSpinningAfterSomeTime () {
        SpinnerControl.canSpin = false;
    }

    public void SetShop() {
        GameState = State.SHOP;
        DisableCG (GAMEOVER_CG);
    }

    /// <summary>
    /// Shows a group and lets it take clicks; DisableCG hides it and lets clicks pass to what lies
    /// beneath.
    /// </summary>
    public void EnableCG(CanvasGroup cg) {
        cg.alpha = 1f;
        cg.blocksRaycasts = true;
        cg.interactable = true;
    }

    public void DisableCG(CanvasGroup cg) {
        cg.alpha = 0f;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

    public void RateGame() {
        Application.OpenURL ("https://play.google.com/store/apps/details?id=" + packagename);
    }

    public void ChangeSoundState() {
        soundON = !soundON;
        if (soundON) {
            SoundImage.sprite = SoundONSprite;
            SoundGameObject.SetActive (true);
        } else if (!soundON) {
            SoundImage.sprite = SoundOFFSprite;
            SoundGameObject.SetActive (false);
        }
    }
}
