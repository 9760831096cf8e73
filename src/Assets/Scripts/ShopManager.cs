/*
 * Drives the sliding shop panel and its five tabs. Each Open...Panel method shows one tab's canvas
 * group, hides the other four, tints the panel with a background colour parsed from the JSON app
 * colours, and asks SlideShop to move the panel up; CloseShopPanelMethod slides it back.
 * panelState guards the slides: opening starts only from CLOSED, closing only from OPENED, and the
 * coroutines set OPENING or CLOSING while moving. A dimming overlay and SpinnerControl.canSpin are
 * switched along with the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class ShopManager : MonoBehaviour {
    #region "Private Enums"
    private enum PanelState { OPENED, OPENING, CLOSED, CLOSING }
    private PanelState panelState;
    #endregion

    #region "Managers"
    [Header("Managers")]
    public GameController GC;
    public TextManager TM;
    public SoundController SC;
    #endregion

    #region "Canvas Groups"
    [Header("Canvas Groups")]
    public CanvasGroup SPINNERS_CG;
    public CanvasGroup SPEED_CG;
    public CanvasGroup GREASE_CG;
    public CanvasGroup RESTLESS_CG;
    public CanvasGroup SETTINGS_CG;
    #endregion

    #region "Back To Game Image"
    [Header("Back To Game Image")]
    public Image BackToGameImage;
    #endregion

    #region "OPENED / CLOSED Positions"
    [Header("OPENED / CLOSED Positions")]
    public GameObject PanelOpenedPos;
    public GameObject PanelClosedPos;
    public float smoothTime;
    #endregion

    #region "Panel Colors"
    [Header("Panel Colors")]
    Color32 colorBG1;
    Color32 colorBG2;
    Color32 colorBG3;
    Color32 thisColor;
    #endregion

    Vector3 panelMoveRefVelocity;
    Vector3 panelCloseRefVelocity;

	#region COLOR METHODS
	/// <summary>
	/// Accepts six hex digits with an optional leading # or 0x and returns an opaque colour:
	/// #FF8000 gives red 255, green 128, blue 0, alpha 255. Any other length throws, and non-hex
	/// digits make byte.Parse throw FormatException.
	/// </summary>
	public Color Parse(string hexstring)
	{
		//remove the # at the front
		if(hexstring.StartsWith("#"))
		{
			hexstring = hexstring.Substring(1);
		}

		//support "0x" notation
		if (hexstring.StartsWith("0x"))
		{
			hexstring = hexstring.Substring(2);
		}

		//verify that we've been given 6 digits (RGB)
		if(hexstring.Length != 6)
		{
			throw new Exception(string.Format("Invalid color string!", hexstring));
		}

		//parse the numbers
		byte r = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

		//package that in a Color struct
		return new Color32(r, g, b, 255);
	}

    /// <summary>
    /// Must run after Global.settings.appColors is filled, as loadParams does; the Color results
    /// are stored as Color32.
    /// </summary>
    public void initAppColors() {
        colorBG1 = Parse (Global.settings.appColors["colorBackground1"]);
        colorBG2 = Parse (Global.settings.appColors["colorBackground2"]);
        colorBG3 = Parse (Global.settings.appColors["colorBackground3"]);

    }
	#endregion

    void Start() {
        // The panel is taken to start at its closed position; the overlay starts invisible and
        // ignores taps.
        panelState = PanelState.CLOSED;

        // Make back to game image fully transparent
        Color imageColor = BackToGameImage.color;
        imageColor.a = 0.0f;
        BackToGameImage.color = imageColor;
        BackToGameImage.raycastTarget = false;

        thisColor = GetComponent<Image> ().color;
    }

    void Update() {

    }

    public void OpenSpinnersPanel() {
        GC.EnableCG (SPINNERS_CG);
        GC.DisableCG (SPEED_CG);
        GC.DisableCG (GREASE_CG);
        GC.DisableCG (RESTLESS_CG);
        GC.DisableCG (SETTINGS_CG);

        // Spinners use the first background, the speed, grease and restless tabs share the second,
        // and settings uses the third.
        thisColor = colorBG1;
        GetComponent<Image> ().color = thisColor;

        // When the panel is already open this only swaps tab and colour, because SlideShop acts on
        // CLOSED alone; calls made mid-slide do not move it either.
        SlideShop ();
    }

    private void SlideShop() {
        if (panelState == PanelState.CLOSED) {
            // Started by name; the 0.8-alpha overlay then catches taps behind the panel.
            StartCoroutine ("OpenShopPanel");

            // Raycast target enabled!
            Color imageColor = BackToGameImage.color;
            imageColor.a = 0.8f;
            BackToGameImage.color = imageColor;
            BackToGameImage.raycastTarget = true;

            SpinnerControl.canSpin = false;
            TM.UpdateSpinnerLevelText ();
        }
    }

    public void OpenSpeedPanel() {
        GC.EnableCG (SPEED_CG);
        GC.DisableCG (SPINNERS_CG);
        GC.DisableCG (GREASE_CG);
        GC.DisableCG (RESTLESS_CG);
        GC.DisableCG (SETTINGS_CG);

        thisColor = colorBG2;
        GetComponent<Image> ().color = thisColor;

        SlideShop ();
    }

    public void OpenGreasePanel() {
        GC.EnableCG (GREASE_CG);
        GC.DisableCG (SPEED_CG);
        GC.DisableCG (SPINNERS_CG);
        GC.DisableCG (RESTLESS_CG);
        GC.DisableCG (SETTINGS_CG);

        thisColor = colorBG2;
        GetComponent<Image> ().color = thisColor;

        SlideShop ();
    }

    public void OpenRestlessPanel() {
        GC.EnableCG (RESTLESS_CG);
        GC.DisableCG (SPEED_CG);
        GC.DisableCG (GREASE_CG);
        GC.DisableCG (SPINNERS_CG);
        GC.DisableCG (SETTINGS_CG);

        thisColor = colorBG2;
        GetComponent<Image> ().color = thisColor;

        SlideShop ();
    }

    public void OpenSettingsPanel() {
        GC.EnableCG (SETTINGS_CG);
        GC.DisableCG (SPEED_CG);
        GC.DisableCG (GREASE_CG);
        GC.DisableCG (RESTLESS_CG);
        GC.DisableCG (SPINNERS_CG);

        thisColor = colorBG3;
        GetComponent<Image> ().color = thisColor;

        SlideShop ();
    }

    public void CloseShopPanelMethod() {
        // Does nothing unless fully opened, so SetGameover calling it with the shop closed or
        // still moving leaves the panel as it is.
        if (panelState == PanelState.OPENED) {
            StartCoroutine ("CloseShopPanel");

            // Raycast target disabled!
            Color imageColor = BackToGameImage.color;
            imageColor.a = 0.0f;
            BackToGameImage.color = imageColor;
            BackToGameImage.raycastTarget = false;

            // Spinning returns 0.1 s after the slide starts, not when it ends.
            Invoke ("CanSpinAfterSomeTime", 0.1f);
        }
    }

    private void CanSpinAfterSomeTime () {
        SpinnerControl.canSpin = true;
    }

    IEnumerator OpenShopPanel() {
        SC.PlayOpenShopPanelSound ();
        panelState = PanelState.OPENING;
        
        // Moves only while the panel is more than 1 unit below the target height, then snaps to
        // it; the test checks y alone, so the opened position must lie above the closed one.
        // WaitForSeconds resumes no more than once per frame.
        while (transform.position.y < PanelOpenedPos.transform.position.y - 1.0f) {
            transform.position = Vector3.SmoothDamp(transform.position, PanelOpenedPos.transform.position, ref panelMoveRefVelocity, smoothTime);
            yield return new WaitForSeconds(0.01f);
        }
        transform.position = PanelOpenedPos.transform.position;
        panelState = PanelState.OPENED;
        yield return null;
    }

    IEnumerator CloseShopPanel() {
        SC.PlayOpenShopPanelSound ();
        panelState = PanelState.CLOSING;

        // Mirror of opening: it stops within 1 unit above the closed height and snaps down to it.
        while (transform.position.y > PanelClosedPos.transform.position.y + 1.0f) {
            transform.position = Vector3.SmoothDamp(transform.position, PanelClosedPos.transform.position, ref panelCloseRefVelocity, smoothTime);
            yield return new WaitForSeconds(0.01f);
        }
        transform.position = PanelClosedPos.transform.position;
        panelState = PanelState.CLOSED;
        yield return null;
    }
}
