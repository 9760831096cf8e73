/*
 * Fills in and colors the UI Text labels of the gameplay HUD, the game-over panel, the three shop
 * upgrade panels and the offline-earnings panel. Numbers come from static state on SpinnerControl,
 * GameController, UpgradeManager and SpinnerShopManager and from the coin total saved through PPM.
 * Labels come from the localized Global.settings.allText table. Update redraws the speedometer,
 * spin count and multiplier every frame, while the other methods redraw one panel when its data
 * changes. Counts of 1000 or more are shown in thousands with a "k" suffix.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

using System;

public class TextManager : MonoBehaviour
{
	//Reference to Scripts
	[Header("Managers")]
	public PlayerPrefsManager PPM;
	
	//Gameplay Texts
	[Header("GAME TEXTS")]
	public Text SpeedometerText;
	public Text CoinsText;
	public Text SpinsText;
	public Text MultiplierText;
	public Text SwipesLeftText;
	public Text UpgradeFillAmountText;
	public Text SpinnerLevelText;
	public Text EndSpinningText;
	
	//Gameover Texts
	[Header("GAMEOVER TEXTS")]
	public Text SpinsLabelText;
	public Text RewardLabelText;
	public Text CollectLabelText;
	public Text ShareLabelText;
	public Text SpinsAmountText;
	public Text BestSpinsAmountText;
	public Text RewardAmount;
	public Text MultiplierGameoverText;
	public Text CoinsToCollectText;
	
	//Spin Upgrade Texts
	[Header("SHOP PANEL SPEED TEXTS")]
	public Text SpeedLevelText;
	public Text SpeedExplainText;
	public Text ActualSpeedText;
	public Text UpgradeSpeedText;
	public Text UpgradeSpeedPriceText;
	public Text UpgradeText1;
	
	//Grease Upgrade Texts
	[Header("SHOP PANEL GREASE TEXTS")]
	public Text GreaseLevelText;
	public Text GreaseExplainText;
	public Text ActualGreaseText;
	public Text UpgradeGreaseText;
	public Text UpgradeGreasePriceText;
	public Text UpgradeText2;
	
	//Restless Upgrade Texts
	[Header("SHOP PANEL RESTLESS TEXTS")]
	public Text RestlessLevelText;
	public Text ActualRestlessText;
	public Text UpgradeRestlessText;
	public Text UpgradeRestlessPriceText;
	public Text EarnEachMinuteText;
	public Text UpgradeText3;
	
	//Offline Panel Texts
	[Header("OFFLINE PANEL TEXTS")]
	public Text CoinsEarnedOfflineText;
	public Text CoinsEarnedOfflineButtonText;
	public Text YouHaveEarnedText;
	public Text WhileOfflineText;
	public Text CollectLabelText1;
	
	/// <summary>
	/// Theme text colors cached by initText. Parse returns a Color, which is converted implicitly
	/// to Color32 here and back to Color when assigned to each label.
	/// </summary>
	Color32 colorTextLight;
	Color32 colorTextDark;
	
	/// <summary>
	/// Empty; the setup is done by init and initText instead.
	/// </summary>
	void Start()
	{

	}
	
	/// <summary>
	/// Draws the coin total, the swipe and end-spinning labels, and all three upgrade panels.
	/// Unlike most methods here, it indexes allText without a null check, so the text table must
	/// already be loaded.
	/// </summary>
	public void init()
	{
		if(PPM.LoadCoinsAmount()>=1000){
			// Converted to float so the division by 1000 keeps the fraction. For example, 12345
			// coins gives 12.345, which "###.#" renders as "12.3k", and 1000 renders as "1k". The
			// decimal mark follows the current culture.
			float coinsFloat = PPM.LoadCoinsAmount();
			CoinsText.text = (coinsFloat/1000).ToString("###.#") + "k";
		}
		else{
			CoinsText.text = "" + PPM.LoadCoinsAmount();
		}

		SwipesLeftText.text = string.Empty;
		EndSpinningText.text = Global.settings.allText["endSpinning"].Value;
		SwipesLeftText.text = Global.settings.allText["swipesLeft"].Value + ": " + SpinnerControl.swipesLeft;
		// These read UpgradeManager's static fields, which stay 0 until UpgradeManager.init has
		// computed them.
		UpdateSpeedUpgradeTexts();
		UpdateGreaseUpgradeTexts();
		UpdateRestlessUpgradeTexts();
	}

	/// <summary>
	/// Accepts six hex digits with an optional "#" or "0x" prefix and returns an opaque color. For
	/// example, "#FF8000" gives (255,128,0,255). Three-digit shorthand and eight-digit values with
	/// alpha fail the length check. A non-hex digit makes byte.Parse throw.
	/// </summary>
	public Color Parse(string hexstring)
    {
        
        if (hexstring.StartsWith("#")) {
            hexstring = hexstring.Substring(1);
        }
        if (hexstring.StartsWith("0x")) {
            hexstring = hexstring.Substring(2);
        }
        if (hexstring.Length != 6) {
            throw new Exception(string.Format( "Invalid color string!", hexstring));
        }
        byte R = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte G = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte B = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        // Color32 converts implicitly to the declared Color return type, mapping each 0–255 byte
        // to 0–1.
        return new Color32(R,G,B,255);
        
    }
	
	/// <summary>
	/// Reads the two theme text colors and applies them. The dark color goes to the HUD counters
	/// and the offline panel, and the light color goes to everything else. A configured value that
	/// is not six hex digits makes Parse throw before any label is recolored.
	/// </summary>
	public void initText(){
		
		colorTextLight = Parse(Global.settings.appColors["colorTextLight"]);
		colorTextDark = Parse(Global.settings.appColors["colorTextDark"]);

		SpeedometerText.color = colorTextDark;
		CoinsText.color = colorTextDark;
		SpinsText.color = colorTextDark;
		MultiplierText.color = colorTextDark;
		SwipesLeftText.color = colorTextLight;
		UpgradeFillAmountText.color = colorTextLight;
		SpinnerLevelText.color = colorTextLight;
		EndSpinningText.color = colorTextLight;
		
		SpinsLabelText.color = colorTextLight;
		RewardLabelText.color = colorTextLight;
		CollectLabelText.color = colorTextLight;
		ShareLabelText.color = colorTextLight;
		SpinsAmountText.color = colorTextLight;
		BestSpinsAmountText.color = colorTextLight;
		RewardAmount.color = colorTextLight;
		MultiplierGameoverText.color = colorTextLight;
		CoinsToCollectText.color = colorTextLight;
		
		SpeedLevelText.color = colorTextLight;
		SpeedExplainText.color = colorTextLight;
		ActualSpeedText.color = colorTextLight;
		UpgradeSpeedText.color = colorTextLight;
		UpgradeSpeedPriceText.color = colorTextLight;
		UpgradeText1.color = colorTextLight;

		GreaseLevelText.color = colorTextLight;
		GreaseExplainText.color = colorTextLight;
		ActualGreaseText.color = colorTextLight;
		UpgradeGreaseText.color = colorTextLight;
		UpgradeGreasePriceText.color = colorTextLight;
		UpgradeText2.color = colorTextLight;
		
		RestlessLevelText.color = colorTextLight;
		ActualRestlessText.color = colorTextLight;
		UpgradeRestlessText.color = colorTextLight;
		UpgradeRestlessPriceText.color = colorTextLight;
		EarnEachMinuteText.color = colorTextLight;
		UpgradeText3.color = colorTextLight;
		
		CoinsEarnedOfflineText.color = colorTextDark;
		CoinsEarnedOfflineButtonText.color = colorTextDark;
		YouHaveEarnedText.color = colorTextDark;
		WhileOfflineText.color = colorTextDark;
		CollectLabelText1.color = colorTextDark;
		
	}

	void Update()
	{
		// Skips the frame until the localized text table exists, because every line below indexes
		// it.
		if(Global.settings.allText == null){
			return;
		}
		SpeedometerText.text = SpinnerControl.angularVelocity + " /"+ Global.settings.allText["min"].Value;
		SpinsText.text = Global.settings.allText["spins"].Value + " : " + SpinnerControl.spinCounter;
		// GameController.multiplier is an exponent. For example, 3 displays as "x8".
		MultiplierText.text = "x" + Mathf.Pow(2, GameController.multiplier);
	}
	
	/// <summary>
	/// The coin total is redrawn even when the text table is missing; the swipes label only once it
	/// is loaded.
	/// </summary>
	public void UpdateGameTexts()
	{
		if(PPM.LoadCoinsAmount()>=1000){
			float coinsFloat = PPM.LoadCoinsAmount();
			CoinsText.text = (coinsFloat/1000).ToString("###.#") + "k";
		}
		else{
			CoinsText.text = "" + PPM.LoadCoinsAmount();
		}
		if(Global.settings.allText != null){
			SwipesLeftText.text = Global.settings.allText["swipesLeft"].Value + ": " + SpinnerControl.swipesLeft;
		}
		
	}
	
	public void ShowUpgradeFillAmountText()
	{
		// No null check on allText, so this needs the text table loaded.
		UpgradeFillAmountText.text = Global.settings.allText["upgrade"].Value + " !";
	}
	
	public void HideUpgradeFillAmountText()
	{
		UpgradeFillAmountText.text = string.Empty;
	}
	
	/// <summary>
	/// Fills the game-over panel. The spin amount is always formatted first, but the labels and
	/// rewards are skipped while allText is null.
	/// </summary>
	public void UpdateGameoverTexts()
	{
		if(SpinnerControl.spinCounter >= 1000){
			float spinAmountFloat = SpinnerControl.spinCounter;
			SpinsAmountText.text = (spinAmountFloat/1000).ToString("###.#") + "k";
		}
		else{
			SpinsAmountText.text = "" + SpinnerControl.spinCounter;
		}
		
		if(Global.settings.allText == null){
			return;
		}

		SpinsLabelText.text = Global.settings.allText["spins"].Value;
		RewardLabelText.text = Global.settings.allText["reward"].Value;
		CollectLabelText.text = Global.settings.allText["collect"].Value;
		ShareLabelText.text = Global.settings.allText["share"].Value;
		BestSpinsAmountText.text = Global.settings.allText["best"].Value + ": " + PPM.LoadBestSpinAmount();
		
		// The reward reuses the already formatted spin amount, including any "k" suffix.
		RewardAmount.text = SpinsAmountText.text;
		
		MultiplierGameoverText.text = "x" + Mathf.Pow(2, GameController.multiplier);
		
		// Coins to collect are spins times 2^multiplier in integer math. For example, 600 spins at
		// multiplier 1 gives 1200, shown as "1.2k".
		if(SpinnerControl.spinCounter * (int)Mathf.Pow(2,GameController.multiplier) >= 1000){
			float coinsFloat = SpinnerControl.spinCounter * (int)Mathf.Pow(2,GameController.multiplier);
			CoinsToCollectText.text = (coinsFloat/1000).ToString("###.#") + "k";
		}
		else{
			CoinsToCollectText.text = ""+ SpinnerControl.spinCounter * (int)Mathf.Pow(2,GameController.multiplier);
		}
		
	}

	public void UpdateSpinnerLevelText()
	{
		// Indexes allText without a null check.
		SpinnerLevelText.text = Global.settings.allText["level"].Value + ": " + SpinnerShopManager.spinnerLevel;
	}
	
	/// <summary>
	/// Localized labels are set only when the text table is loaded. The multiplier and price values
	/// are always redrawn from UpgradeManager's statics.
	/// </summary>
	public void UpdateSpeedUpgradeTexts()
	{
		if(Global.settings.allText != null){
			SpeedLevelText.text = Global.settings.allText["spinnerSpeeder"].Value + " ("+ UpgradeManager.speedLevel + ")";
			SpeedExplainText.text = Global.settings.allText["increasesMaximumSpeed"];
			UpgradeText1.text = Global.settings.allText["upgrade"].Value;
		}
		

		ActualSpeedText.text = UpgradeManager.speedMultiplier + "" ;
		UpgradeSpeedText.text = UpgradeManager.nextSpeedMultiplier + "";
		
		if(UpgradeManager.speedUpgradePrice >= 1000){
			float speedUpgradePriceFloat = UpgradeManager.speedUpgradePrice;
			UpgradeSpeedPriceText.text = (speedUpgradePriceFloat/1000).ToString("###.#") + "k";
		}
		else{
			UpgradeSpeedPriceText.text = ""+ UpgradeManager.speedUpgradePrice;
		}
	}
	/// <summary>
	/// Same pattern as the speed panel, using the grease statics.
	/// </summary>
	public void UpdateGreaseUpgradeTexts()
	{
		if(Global.settings.allText != null){
			GreaseLevelText.text = Global.settings.allText["greaseTheWheels"].Value + " ("+ UpgradeManager.greaseLevel + ")";
			GreaseExplainText.text = Global.settings.allText["lessFrictionForLongerSpins"];
			UpgradeText2.text = Global.settings.allText["upgrade"].Value;
		}
		

		ActualGreaseText.text = UpgradeManager.greaseMultiplier + "" ;
		UpgradeGreaseText.text = UpgradeManager.nextGreaseMultiplier + "";
		
		if(UpgradeManager.greaseUpgradePrice >= 1000){
			float greaseUpgradePriceFloat = UpgradeManager.greaseUpgradePrice;
			UpgradeGreasePriceText.text = (greaseUpgradePriceFloat/1000).ToString("###.#") + "k";
		}
		else{
			UpgradeGreasePriceText.text = ""+ UpgradeManager.greaseUpgradePrice;
		}
	}
	/// <summary>
	/// Same pattern as the speed panel, using the restless-earner statics.
	/// </summary>
	public void UpdateRestlessUpgradeTexts()
	{
		if(Global.settings.allText != null){
			RestlessLevelText.text = Global.settings.allText["restlessEarner"].Value + " ("+ UpgradeManager.restlessLevel + ")";
			// The pieces are joined with no added spaces, so any spacing must come from the
			// localized "earn" and "earnToCoins" strings.
			EarnEachMinuteText.text = Global.settings.allText["earn"].Value
			+ UpgradeManager.restlessMultiplier + Global.settings.allText["earnToCoins"].Value;
			UpgradeText3.text = Global.settings.allText["upgrade"].Value;
		}
		
		ActualRestlessText.text = UpgradeManager.restlessMultiplier + "" ;
		UpgradeRestlessText.text = UpgradeManager.nextRestlessMultiplier + "";
		
		if(UpgradeManager.restlessUpgradePrice >= 1000){
			float restlessUpgradePriceFloat = UpgradeManager.restlessUpgradePrice;
			UpgradeRestlessPriceText.text = (restlessUpgradePriceFloat/1000).ToString("###.#") + "k";
		}
		else{
			UpgradeRestlessPriceText.text = ""+ UpgradeManager.restlessUpgradePrice;
		}
	}
	
	/// <summary>
	/// Writes the same formatted amount to both the panel and its button. For example, 2500 gives
	/// "2.5k" on each. The labels are filled only when the text table is loaded.
	/// </summary>
	public void UpdateOfflinePanelTexts(int coinsEarned){
		if(coinsEarned>=1000){
			float coin = coinsEarned;
			CoinsEarnedOfflineButtonText.text = (coin/1000).ToString("###.#") + "k";
			CoinsEarnedOfflineText.text = (coin/1000).ToString("###.#") + "k";
		}
		else{
			CoinsEarnedOfflineButtonText.text = "" + coinsEarned;
			CoinsEarnedOfflineText.text = "" + coinsEarned;
		}
		if(Global.settings.allText == null){
			return;
		}
		if(Global.settings.allText != null){
			YouHaveEarnedText.text = Global.settings.allText["youHaveEarned"].Value;
			WhileOfflineText.text = Global.settings.allText["whileOffline"].Value;
			CollectLabelText1.text = Global.settings.allText["collect"].Value;
		}
	}
	
}
