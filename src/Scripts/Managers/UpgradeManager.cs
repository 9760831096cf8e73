/*
 * Runs the shop's three upgrade tracks: speed, grease and restless earner. For each track, init
 * loads the level through PPM and derives the current multiplier, the next multiplier and the
 * price into public static fields that TextManager reads. A purchase deducts coins through PPM,
 * copies the new balance to GameController.COINS, raises and saves the level, recomputes the
 * derived values and asks TM to redraw. CheckIfUpgradeAvailable starts a bobbing-arrow coroutine
 * on each shop tab the player can afford, and the arrow hides again once coins fall below that
 * price.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour 
{

	[Header("Managers")]
	public PlayerPrefsManager PPM;
	public TextManager TM;
	public SoundController SC;
	
	//Spinner Variables
	[Header("Spinner Variables")]
	public Button SpinnerShopButton;
	
	//Speeder Variables
	[Header("Spinner Speeder Variables")]
	public Button PurchaseSpeedButton;
	public Button SpeedShopButton;
	/// <summary>
	/// Static so other scripts read the same values. speedMultiplier is the triangular number
	/// L(L+1)/2 and the price is multiplier × L × 10. For example, level 3 gives multiplier 6, next
	/// 10 and price 180.
	/// </summary>
	public static int speedLevel;
	public static int speedMultiplier;
	public static int nextSpeedMultiplier;
	public static int speedUpgradePrice;
	
	//Grease Variables
	[Header("Grease Variables")]
	public Button PurchaseGreaseButton;
	public Button GreaseShopButton;
	/// <summary>
	/// Grease grows linearly as 3L, so its price is 30L². For example, level 2 gives 6, next 9 and
	/// price 120.
	/// </summary>
	public static int greaseLevel;
	public static int greaseMultiplier;
	public static int nextGreaseMultiplier;
	public static int greaseUpgradePrice;
	
	//Restless variables
	[Header("Restless Variables")]
	public Button PurchaseRestlessButton;
	public Button RestlessShopButton;
	/// <summary>
	/// Uses the same triangular formulas as speed. For example, level 1 gives multiplier 1, next 3
	/// and price 10.
	/// </summary>
	public static int restlessLevel;
	public static int restlessMultiplier;
	public static int nextRestlessMultiplier;
	public static int restlessUpgradePrice;
	
	//Settings variables
	[Header("Settings Variables")]
	public Button SettingsShopButton;
	public Image RateImage;
	public Image ShareImage;
	public Image SoundImage;
	
	//Animation variables
	[Header("Arrows Initial Positions")]
	public GameObject speedArrowInitialPos;
	public GameObject greaseArrowInitialPos;
	public GameObject restlessArrowInitialPos;
	/// <summary>
	/// Phase of each arrow's sine bob; each is reset to 0 when its coroutine starts.
	/// </summary>
	float angleSpeed;
	float angleGrease;
	float angleRestless;
	
	/// <summary>
	/// Applies the three theme backgrounds: the first to the spinner tab, the second to the three
	/// upgrade tabs, and the third to the settings tab and its icons. Parse throws on a value that
	/// is not six hex digits.
	/// </summary>
	public void initThemeColors(){
		
		Color colorBackground1 = Parse(Global.settings.appColors["colorBackground1"]);
		Color colorBackground2 = Parse(Global.settings.appColors["colorBackground2"]);
		Color colorBackground3 = Parse(Global.settings.appColors["colorBackground3"]);
		
		SpinnerShopButton.GetComponent<Image>().color = colorBackground1;
		SpeedShopButton.GetComponent<Image>().color = colorBackground2;
		GreaseShopButton.GetComponent<Image>().color = colorBackground2;
		RestlessShopButton.GetComponent<Image>().color = colorBackground2;
		SettingsShopButton.GetComponent<Image>().color = colorBackground3;
		RateImage.color = colorBackground3;
		ShareImage.color = colorBackground3;
		SoundImage.color = colorBackground3;
	}
	
	void Start()
	{
		init();
	}
	
	/// <summary>
	/// Runs once from Start, so each purchase button gets a single click listener.
	/// </summary>
	void init()
	{
		PurchaseSpeedButton.onClick.AddListener(TryUpgradeSpeed);
	
		// A stored level of 0 is read as 1. Otherwise the formulas would give multiplier 0 and a
		// price of 0.
		speedLevel = (PPM.LoadSpeedLevel() == 0)?1:PPM.LoadSpeedLevel();
		speedMultiplier = speedLevel * (speedLevel + 1)/2;
		nextSpeedMultiplier = (speedLevel + 1) * (speedLevel + 2)/2;
		speedUpgradePrice = speedMultiplier * speedLevel * 10;
		
		TM.UpdateSpeedUpgradeTexts();
		
		// The arrow is the shop button's second child. It starts fully transparent and is shown
		// only while its upgrade is affordable.
		GameObject SpeedShopButtonArrow = SpeedShopButton.transform.GetChild(1).gameObject;
		
		Color speedArrowColor = SpeedShopButtonArrow.GetComponent<Image>().color;
		speedArrowColor.a = 0;
		SpeedShopButtonArrow.GetComponent<Image>().color = speedArrowColor;
		
		PurchaseGreaseButton.onClick.AddListener(TryUpgradeGrease);
		
		greaseLevel = (PPM.LoadGreaseLevel() == 0)?1:PPM.LoadGreaseLevel();
		greaseMultiplier = greaseLevel * 3;
		nextGreaseMultiplier = (greaseLevel + 1) * 3;
		greaseUpgradePrice = greaseMultiplier * greaseLevel * 10;
		
		TM.UpdateGreaseUpgradeTexts();
		
		GameObject GreaseShopButtonArrow = GreaseShopButton.transform.GetChild(1).gameObject;
		Color greaseArrowColor = GreaseShopButtonArrow.GetComponent<Image>().color;
		greaseArrowColor.a = 0;
		GreaseShopButtonArrow.GetComponent<Image>().color = greaseArrowColor;
		
		PurchaseRestlessButton.onClick.AddListener(TryUpgradeRestless);
		
		restlessLevel = (PPM.LoadRestlessLevel() == 0)?1:PPM.LoadRestlessLevel();
		restlessMultiplier = restlessLevel * (restlessLevel + 1)/2;
		nextRestlessMultiplier = (restlessLevel + 1) * (restlessLevel + 2)/2;
		restlessUpgradePrice = restlessMultiplier * restlessLevel * 10;
		
		TM.UpdateRestlessUpgradeTexts();
		
		GameObject RestlessShopButtonArrow = RestlessShopButton.transform.GetChild(1).gameObject;
		Color restlessArrowColor = RestlessShopButtonArrow.GetComponent<Image>().color;
		restlessArrowColor.a = 0;
		RestlessShopButtonArrow.GetComponent<Image>().color = restlessArrowColor;
	}

	/// <summary>
	/// Same rules as TextManager.Parse: optional "#" or "0x", exactly six hex digits, alpha fixed
	/// at 255.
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
            throw new System.Exception(string.Format( "Invalid color string!", hexstring));
        }
        byte R = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte G = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte B = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(R,G,B,255);
        
    }
	
	void Update()
	{

	}
	
	/// <summary>
	/// Compares the saved coin total against each current price and starts the matching arrow
	/// coroutine by name.
	/// </summary>
	public void CheckIfUpgradeAvailable(){
		if(PPM.LoadCoinsAmount() >= speedUpgradePrice){
			StartCoroutine("AnimateSpeedArrow");
		}
		if(PPM.LoadCoinsAmount() >= greaseUpgradePrice){
			StartCoroutine("AnimateGreaseArrow");
		}
		if(PPM.LoadCoinsAmount() >= restlessUpgradePrice){
			StartCoroutine("AnimateRestlessArrow");
		}
	}
	
	/// <summary>
	/// Shows the arrow and bobs it vertically around speedArrowInitialPos with an amplitude of 3
	/// units. The phase advances 3×3 = 9 radians per second, about one cycle every 0.7 s. The loop
	/// re-checks coins each step and hides the arrow once the upgrade is no longer affordable, such
	/// as after a purchase raises the price.
	/// </summary>
	IEnumerator AnimateSpeedArrow(){
		GameObject SpeedShopButtonArrow = SpeedShopButton.transform.GetChild(1).gameObject;
		Color arrowColor = SpeedShopButtonArrow.GetComponent<Image>().color;
		arrowColor.a = 1;
		SpeedShopButtonArrow.GetComponent<Image>().color = arrowColor;
		float dist = 3;
		angleSpeed = 0;
		while(PPM.LoadCoinsAmount() >= speedUpgradePrice){
			angleSpeed += dist * dist * Time.deltaTime;
			SpeedShopButtonArrow.transform.position = speedArrowInitialPos.transform.position + 
			new Vector3(0, dist * Mathf.Sin(angleSpeed), 0);
			// A 0.001 s wait is shorter than a frame, so the loop resumes about once per frame.
			yield return new WaitForSeconds(0.001f);
		}
		arrowColor.a = 0;
		SpeedShopButtonArrow.GetComponent<Image>().color = arrowColor;
		yield return null;
		
	}
	/// <summary>
	/// Same bobbing animation for the grease tab, around greaseArrowInitialPos.
	/// </summary>
	IEnumerator AnimateGreaseArrow(){
		GameObject GreaseShopButtonArrow = GreaseShopButton.transform.GetChild(1).gameObject;
		Color arrowColor = GreaseShopButtonArrow.GetComponent<Image>().color;
		arrowColor.a = 1;
		GreaseShopButtonArrow.GetComponent<Image>().color = arrowColor;
		float dist = 3;
		angleGrease = 0;
		while(PPM.LoadCoinsAmount() >= greaseUpgradePrice){
			angleGrease += dist * dist * Time.deltaTime;
			GreaseShopButtonArrow.transform.position = greaseArrowInitialPos.transform.position + 
			new Vector3(0, dist * Mathf.Sin(angleGrease), 0);
			yield return new WaitForSeconds(0.001f);
		}
		arrowColor.a = 0;
		GreaseShopButtonArrow.GetComponent<Image>().color = arrowColor;
		yield return null;
	
	}
	
	/// <summary>
	/// Same bobbing animation for the restless tab, around restlessArrowInitialPos.
	/// </summary>
	IEnumerator AnimateRestlessArrow(){
		GameObject RestlessShopButtonArrow = RestlessShopButton.transform.GetChild(1).gameObject;
		Color arrowColor = RestlessShopButtonArrow.GetComponent<Image>().color;
		arrowColor.a = 1;
		RestlessShopButtonArrow.GetComponent<Image>().color = arrowColor;
		float dist = 3;
		angleRestless = 0;
		while(PPM.LoadCoinsAmount() >= restlessUpgradePrice){
			angleRestless += dist * dist * Time.deltaTime;
			RestlessShopButtonArrow.transform.position = restlessArrowInitialPos.transform.position + 
			new Vector3(0, dist * Mathf.Sin(angleRestless), 0);
			yield return new WaitForSeconds(0.001f);
		}
		arrowColor.a = 0;
		RestlessShopButtonArrow.GetComponent<Image>().color = arrowColor;
		yield return null;
	}

//SpinnerSpeeder
	void TryUpgradeSpeed()
	{
		// The old price is deducted before the level is raised and the price recomputed. For
		// example, at level 1 with 50 coins, 10 is paid, leaving 40, and the level becomes 2 with
		// multiplier 3 and price 60. A running arrow coroutine picks up the new price on its next
		// step.
		if(PPM.LoadCoinsAmount() >= speedUpgradePrice)
		{
			SC.PlayPurchaseUpgradeSound();
			PPM.SaveCoinsAmount(PPM.LoadCoinsAmount() - speedUpgradePrice);
			GameController.COINS = PPM.LoadCoinsAmount();
			TM.UpdateGameTexts();
			
			speedLevel++;
			PPM.SaveSpeedLevel(speedLevel);
			speedMultiplier = speedLevel * (speedLevel + 1)/2;
			nextSpeedMultiplier = (speedLevel + 1) * (speedLevel + 2)/2;
			speedUpgradePrice = speedMultiplier * speedLevel * 10;
			TM.UpdateSpeedUpgradeTexts();
		}
	}
	
	//GREASE
	
	void TryUpgradeGrease()
	{
		// Same purchase order as speed. For example, at level 1 the price is 30, and after buying,
		// level 2 costs 120.
		if(PPM.LoadCoinsAmount() >= greaseUpgradePrice)
		{	
			SC.PlayPurchaseUpgradeSound();
			PPM.SaveCoinsAmount(PPM.LoadCoinsAmount() - greaseUpgradePrice);
			GameController.COINS = PPM.LoadCoinsAmount();
			TM.UpdateGameTexts();
			
			greaseLevel++;
			PPM.SaveGreaseLevel(greaseLevel);
			greaseMultiplier = greaseLevel * 3;
			nextGreaseMultiplier = (greaseLevel + 1) * 3;
			greaseUpgradePrice = greaseMultiplier * greaseLevel * 10;
			TM.UpdateGreaseUpgradeTexts();
		}
		
	}
	
	//RESTLESS EARNER
	void TryUpgradeRestless()
	{
		// Same purchase order as speed, using the triangular restless formulas. For example, level
		// 2 costs 60 after the first purchase.
		if(PPM.LoadCoinsAmount() >= restlessUpgradePrice)
		{
			SC.PlayPurchaseUpgradeSound();
			PPM.SaveCoinsAmount(PPM.LoadCoinsAmount() - restlessUpgradePrice);
			GameController.COINS = PPM.LoadCoinsAmount();
			TM.UpdateGameTexts();
			
			restlessLevel++;
			PPM.SaveRestlessLevel(restlessLevel);
			restlessMultiplier = restlessLevel * (restlessLevel + 1)/2;
			nextRestlessMultiplier = (restlessLevel + 1) * (restlessLevel + 2)/2;
			restlessUpgradePrice = restlessMultiplier * restlessLevel * 10;
			TM.UpdateRestlessUpgradeTexts();
		}
	}
	
}
