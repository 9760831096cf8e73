// The host's part, which Unity and the Android app play on a phone: lays out the scene the scripts expect,
// lets the activity send the game its parameters, feeds it the user's actions and tells what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using com.unity3d.player;

public class Game
{
    /// <summary>
    /// Every object that Add creates, keyed by its name. Add overwrites an entry whose name
    /// repeats, and Get, Press, the inspector step and the panel test all look objects up here.
    /// </summary>
    public readonly Dictionary<string, GameObject> scene = new Dictionary<string, GameObject>();
    public readonly HostActivity activity = new HostActivity();
    readonly GameObject canvas;

    public Game(string persistentDataPath)
    {
        // Clears the engine's objects, timers, coroutines and reports first. Each new GameObject
        // registers itself with Engine, so without this an earlier Game's objects would keep
        // getting Start and Update.
        Engine.Reset();
        // This is set before any script runs, since PlayerPrefs finds its file under this folder.
        Directory.CreateDirectory(Application.persistentDataPath = persistentDataPath);
        // Scripts that reach the activity through the Android bridge get this HostActivity, with
        // its images, parameters, ads and intents.
        UnityPlayer.currentActivity = activity;
        canvas = Add(null, "Canvas")[0];

        // Each manager is a root object named after its type, which is how UnitySendMessage and
        // GameObject.Find reach GameController by name.
        foreach (var manager in new[] { typeof(GameController), typeof(PlayerPrefsManager), typeof(TextManager), typeof(UpgradeManager),
            typeof(AdManager), typeof(SoundController), typeof(RestlessEarningManager), typeof(TakeScreenshot) })
            Add(null, manager.Name, manager);
        Add("Canvas", "BackgroundImage MultiplierImage", typeof(Image));
        Add("Canvas", "SpinnerImage", typeof(Image), typeof(Rigidbody2D), typeof(SpinnerControl));
        Add("Canvas", "SpeedometerText CoinsText SpinsText MultiplierText SwipesLeftText UpgradeFillAmountText", typeof(Text));
        Add("Canvas", "EndSpinningButton SpinnerShopButton SpeedShopButton GreaseShopButton RestlessShopButton SettingsShopButton", typeof(Image), typeof(Button));
        Add("EndSpinningButton", "EndSpinningText", typeof(Text));
        foreach (var tab in new[] { "Speed", "Grease", "Restless" })
            Add(tab + "ShopButton", tab + "Icon " + tab + "Arrow", typeof(Image)); // the arrow is child 1
        Add("Canvas", "speedArrowInitialPos greaseArrowInitialPos restlessArrowInitialPos PanelOpenedPos PanelClosedPos");
        Add("Canvas", "GAMEOVER_CG EARNINGPANEL_CG", typeof(CanvasGroup));
        Add("GAMEOVER_CG", "SpinsLabelText SpinsAmountText BestSpinsAmountText RewardLabelText RewardAmount MultiplierGameoverText CoinsToCollectText ShareLabelText", typeof(Text));
        Add("GAMEOVER_CG", "Collect", typeof(Image), typeof(Button));
        Add("Collect", "CollectLabelText", typeof(Text));
        Add("EARNINGPANEL_CG", "YouHaveEarnedText CoinsEarnedOfflineText WhileOfflineText", typeof(Text));
        Add("EARNINGPANEL_CG", "CollectCoins", typeof(Image), typeof(Button));
        Add("CollectCoins", "CoinsEarnedOfflineButtonText CollectLabelText1", typeof(Text));
        Add("Canvas", "BackToGameImage", typeof(Image), typeof(Button));
        Add("Canvas", "ShopPanel", typeof(Image), typeof(ShopManager));
        // Add looks its parent up in scene, so these panels must be added before the loops below
        // fill them; a parent that is not there throws KeyNotFoundException.
        Add("ShopPanel", "SPINNERS_CG SPEED_CG GREASE_CG RESTLESS_CG SETTINGS_CG", typeof(CanvasGroup));
        Add("SPINNERS_CG", "SpinnerLevelText", typeof(Text));
        Add("SPINNERS_CG", "LevelFillImage", typeof(Image));
        Add("SPINNERS_CG", "Spinners", typeof(SpinnerShopManager));
        // Four entries, Spinner0 to Spinner3, each a preview button that holds a Preview image and
        // its own Buy button.
        for (int i = 0; i < 4; i++)
        {
            Add("Spinners", "Spinner" + i, typeof(Image), typeof(Button)); // preview button
            Add("Spinner" + i, "Preview" + i, typeof(Image));
            Add("Spinner" + i, "Buy" + i, typeof(Image), typeof(Button));
        }
        foreach (var (upgrade, texts, label) in new[] {
            ("Speed", "SpeedLevelText SpeedExplainText ActualSpeedText UpgradeSpeedText UpgradeSpeedPriceText", "UpgradeText1"),
            ("Grease", "GreaseLevelText GreaseExplainText ActualGreaseText UpgradeGreaseText UpgradeGreasePriceText", "UpgradeText2"),
            ("Restless", "RestlessLevelText ActualRestlessText UpgradeRestlessText UpgradeRestlessPriceText EarnEachMinuteText", "UpgradeText3") })
        {
            Add(upgrade.ToUpper() + "_CG", texts, typeof(Text));
            Add(upgrade.ToUpper() + "_CG", "Purchase" + upgrade + "Button", typeof(Image), typeof(Button));
            Add("Purchase" + upgrade + "Button", label, typeof(Text));
        }
        Add("SETTINGS_CG", "RateImage ShareImage SoundImage", typeof(Image), typeof(Button));
        Add("Canvas", "SoundGameObject");
        Add("SoundGameObject", "PurchaseUpgradeSound OpenShopPanelSound", typeof(AudioSource));

        // The inspector: every reference by its field's name, the managers by type, and the numbers.
        var aliases = new Dictionary<string, string> { ["MainSpinnerImage"] = "SpinnerImage", ["SpinnerButtonImage"] = "SpinnerShopButton" };
        // Only the first MonoBehaviour of each object is filled in, and no object in this scene
        // carries more than one script.
        var behaviours = scene.Values.Select(g => g.GetComponent<MonoBehaviour>()).Where(b => b != null).ToList();
        foreach (var b in behaviours)
            foreach (var field in b.GetType().GetFields().Where(f => !f.IsStatic && !f.FieldType.IsValueType && f.FieldType != typeof(string)))
            {
                // The object named like the field or its alias, so MainSpinnerImage resolves to
                // SpinnerImage; null when no object has that name.
                var target = scene.GetValueOrDefault(aliases.GetValueOrDefault(field.Name, field.Name));
                // Sprites get a new sprite named after the field, which is the name Screen prints
                // for the sound button. GameObjects get the object, and scripts get the first
                // script of that type, throwing if there is none. Any other type gets that
                // component from the object, which must then exist.
                field.SetValue(b, field.FieldType == typeof(Sprite) ? new Sprite { name = field.Name }
                    : field.FieldType == typeof(GameObject) ? target
                    : typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) ? behaviours.First(field.FieldType.IsInstanceOfType)
                    : typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(field.FieldType).Invoke(target, null));
            }
        // These are the inspector numbers. They are set after the references and before Launch's
        // first frame, so every Start already sees them.
        Get<SpinnerControl>().maxSpins = 5;
        Get<SpinnerControl>().speedCoef = 3;
        Get<Rigidbody2D>("SpinnerImage").angularDrag = 0.5f;
        Get<ShopManager>().smoothTime = 0.1f;
        Get<RestlessEarningManager>().maxEarnedCoins = 1000;
        // Opened is the middle of the 720 by 1280 screen and closed is one screen height lower.
        // ShopPanel starts closed, and Hidden treats it as closed while its y is at or below -640.
        scene["PanelOpenedPos"].transform.position = new Vector3(360, 640, 0);
        scene["PanelClosedPos"].transform.position = scene["ShopPanel"].transform.position = new Vector3(360, -640, 0);
        Get<Image>("SoundImage").sprite = Get<GameController>().SoundONSprite;

        // The buttons a player presses; the upgrade and spinner buttons the scripts bind themselves.
        var shop = Get<ShopManager>();
        Bind("SpinnerShopButton", shop.OpenSpinnersPanel);
        Bind("SpeedShopButton", shop.OpenSpeedPanel);
        Bind("GreaseShopButton", shop.OpenGreasePanel);
        Bind("RestlessShopButton", shop.OpenRestlessPanel);
        Bind("SettingsShopButton", shop.OpenSettingsPanel);
        Bind("BackToGameImage", shop.CloseShopPanelMethod);
        Bind("EndSpinningButton", Get<SpinnerControl>().EndSpinning);
        Bind("Collect", Get<GameController>().SetGame);
        Bind("CollectCoins", Get<RestlessEarningManager>().CollectCoins);
        Bind("RateImage", Get<GameController>().RateGame);
        Bind("SoundImage", Get<GameController>().ChangeSoundState);
        Bind("ShareImage", Get<TakeScreenshot>().shareScreenshot);
    }

    /// <summary>
    /// Creates one object per space-separated name under the named parent, or as a root for null.
    /// Each component type is added by reflection because the types arrive as Type values. Returns
    /// the new objects in name order.
    /// </summary>
    List<GameObject> Add(string parent, string names, params Type[] components)
    {
        var added = names.Split(' ').Select(name => scene[name] = new GameObject(name)).ToList();
        foreach (var g in added)
        {
            g.transform.SetParent(parent == null ? null : scene[parent].transform);
            foreach (var c in components) typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(c).Invoke(g, null);
        }
        return added;
    }

    /// <summary>
    /// With a name, gives the component on that object: default when it has none,
    /// KeyNotFoundException for an unknown name. Without a name, gives the first component of type
    /// T across all objects, throwing if none exists.
    /// </summary>
    public T Get<T>(string name = null) => name != null ? scene[name].GetComponent<T>() : scene.Values.Select(g => g.GetComponent<T>()).First(c => c != null);
    void Bind(string button, Action handler) => Get<Button>(button).onClick.AddListener(handler);

    // The activity sends the parameters once the scene has run its first frame; then a second of play.
    public void Launch()
    {
        // One frame runs first so that every script's Start has run before the parameters arrive;
        // then come 50 frames at the 0.02 s step.
        Frame();
        activity.SendParameters();
        Wait(1);
    }

    public void Do(string line)
    {
        // The line splits into at most two parts, the verb and the rest, so "press Buy0" gives
        // press and Buy0. A blank line gives no parts, so the help text prints.
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "swipe": Swipe(float.Parse(words[1])); break;
            case "press": Press(words[1]); break;
            case "wait": Wait(float.Parse(words[1])); break;
            // The flag lasts one frame, since Frame clears it.
            case "back": Input.escapeDown = true; Frame(); break;
            default: Console.WriteLine("actions: swipe N | press NAME | wait S | back"); break;
        }
    }

    void Frame()
    {
        // After Application.Quit no frame runs, so later actions and waits change nothing.
        if (Engine.quit) return;
        Engine.Frame();
        // Press and release flags last one frame; mouseHeld is left for Swipe to clear.
        Input.mouseDown = Input.mouseUp = Input.escapeDown = false;
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds divided by the step, rounded: wait 1 runs 50 frames and wait
        // 0.5 runs 25.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Frame();
    }

    // A drag of so many pixels: the finger goes down in one frame and up in the next.
    void Swipe(float pixels)
    {
        // The drag starts at x 100 halfway up the screen and ends that many pixels to the right.
        // So swipe 300 drags from x 100 to 400, and a negative number drags left.
        Input.mousePosition = new Vector3(100, 640, 0);
        Input.mouseDown = Input.mouseHeld = true;
        Frame();
        Input.mousePosition = new Vector3(100 + pixels, 640, 0);
        Input.mouseHeld = false;
        Input.mouseUp = true;
        Frame();
    }

    void Press(string name)
    {
        var button = scene.GetValueOrDefault(name)?.GetComponent<Button>();
        if (button == null) Engine.Reports.Add(name + " is not a button");
        else if (!Shown(button.gameObject) || button.GetComponent<Image>()?.raycastTarget == false) Engine.Reports.Add(name + " is not on the screen");
        else button.onClick.Invoke();
        // Every outcome is followed by one frame, so the scripts react before the next Screen.
        Frame();
    }

    // Hidden: inactive, in a faded canvas group, or in the shop panel while it is closed.
    bool Hidden(GameObject g) => !g.activeSelf || g.GetComponent<CanvasGroup>()?.alpha == 0
        || g.name == "ShopPanel" && g.transform.position.y <= scene["PanelClosedPos"].transform.position.y;

    /// <summary>
    /// Walks from the object up through each parent; any hidden ancestor hides it.
    /// </summary>
    bool Shown(GameObject g)
    {
        for (var t = g.transform; t != null; t = t.parent)
            if (Hidden(t.gameObject)) return false;
        return true;
    }

    // What the screen shows, one line for the game and one for each panel, then what the host was asked.
    public string Screen()
    {
        var panels = new List<(string header, List<string> texts)>();
        Show(canvas, null, panels);
        var lines = panels.Select(p => p.header + " " + string.Join(" | ", p.texts)).ToList();
        // Images are named by reference: only the exact byte arrays HostActivity served match, and
        // anything else prints none.
        lines.Add(string.Join(" | ", "spinner: " + activity.ImageName(Get<Image>("SpinnerImage").sprite?.texture?.image),
            "background: " + activity.ImageName(Get<Image>("BackgroundImage").sprite?.texture?.image), Get<Image>("SoundImage").sprite.name,
            $"multiplier bar {Get<Image>("MultiplierImage").fillAmount:P0}", $"level bar {Get<Image>("LevelFillImage").fillAmount:P0}"));
        // Reports are printed once and then cleared, so each Screen shows only what happened since
        // the last one.
        lines.AddRange(Engine.Reports.Select(r => "host: " + r));
        Engine.Reports.Clear();
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Walks depth first in child order. The root, ShopPanel and each canvas group open a new panel
    /// line, and texts join the nearest panel above them. Because texts is a parameter, a sibling
    /// after a nested panel goes back to its parent's line, and a hidden object skips its whole
    /// subtree.
    /// </summary>
    void Show(GameObject g, List<string> texts, List<(string header, List<string> texts)> panels)
    {
        if (Hidden(g)) return;
        var shop = g.GetComponent<ShopManager>() != null;
        if (texts == null || shop || g.GetComponent<CanvasGroup>() != null)
            panels.Add(((texts == null ? "screen" : g.name) + (shop ? " " + Hex(g.GetComponent<Image>().color) : "") + ":", texts = new List<string>()));
        var text = g.GetComponent<Text>()?.text;
        if (!string.IsNullOrEmpty(text)) texts.Add(text);
        for (int i = 0; i < g.transform.childCount; i++) Show(g.transform.GetChild(i).gameObject, texts, panels);
    }

    /// <summary>
    /// Alpha is dropped: Color (1, 0.5, 0) converts to 255, 128, 0 and prints #FF8000.
    /// </summary>
    public static string Hex(Color32 c) => $"#{c.r:X2}{c.g:X2}{c.b:X2}";
}
