/*
 * Runs the spinner shop: it builds one entry per child object, loads each entry's preview image
 * from the Android activity, wires the preview and unlock buttons, and restores unlocked entries
 * and the level bar from PPM. While the game runs, the level bar fills in step with
 * SpinnerControl.angularVelocity, and more slowly at higher levels. A full bar raises spinnerLevel
 * once and makes the shop button blink. Unlocking the entry at index spinnerLevel - 1 empties the
 * bar, makes that spinner the main one and saves the new level, so the bar can fill again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using System;
using System.Linq;
using System.Collections.Generic;

public class SpinnerShopManager : MonoBehaviour
{
    [Header("Main Spinner")]
    public Image MainSpinnerImage;

    [Header("Managers")]
    public PlayerPrefsManager PPM;

    [Header("Selected Sprite")]
    public Sprite SpinnerSelectedSprite;

    [Header("Spinner Level Management")]
    public Image SpinnerButtonImage;
    public Image LevelFillImage;
    public static int spinnerLevel;
    float previousFill;
    bool levelAdded;

    GameObject[] Spinners;

    Color32 BLUE, YELLOW;

    void Start()
    {
        init();
    }

    public void init()
    {
        BLUE = new Color32(0, 160, 255, 255);
        YELLOW = new Color32(255, 130, 0, 255);

        // Sized from the child count here, but only filled later by PopulateSpinnersArray.
        Spinners = new GameObject[transform.childCount];
        // The staggered delays keep the order: the array is filled before listeners are added and
        // before saved unlocks are applied, since both of those read Spinners.
        Invoke("PopulateSpinnersArray", 0.05f);
        Invoke("AddListeners", 0.06f);
        Invoke("LoadPrefValues", 0.07f);


        // A stored level of 0 becomes 1; Update divides by spinnerLevel, so the level must stay at
        // least 1.
        if (PPM.LoadSpinnerLevel() == 0)
        {
            PPM.SaveSpinnerLevel(1);
        }

        spinnerLevel = PPM.LoadSpinnerLevel();

        LevelFillImage.fillAmount = PPM.LoadSpinnerLevelFillAmount();

        levelAdded = false;
        // Fill progress is saved every 10 seconds, starting after 1 second.
        InvokeRepeating("SaveFillAmount", 1f, 10f);
    }

    void SaveFillAmount()
    {
        PPM.SaveSpinnerLevelFillAmount(LevelFillImage.fillAmount);
    }
    void Update()
    {
        // Each frame adds velocity / 500000 / level, e.g. velocity 100 at level 2 adds 0.0001;
        // Image.fillAmount clamps to 0..1, which lets the exact comparison with 1 succeed.
        LevelFillImage.fillAmount += ((float)SpinnerControl.angularVelocity / 500000) / spinnerLevel;
        // levelAdded stops a full bar from raising the level every frame; UnlockSpinner clears it
        // after emptying the bar.
        if (LevelFillImage.fillAmount == 1 && !levelAdded)
        {
            spinnerLevel++;
            levelAdded = true;
            StartCoroutine("BlinkSpinnerImage");
        }
    }
    IEnumerator BlinkSpinnerImage()
    {
        // Alternates blue and yellow every quarter second while the bar stays full, then leaves
        // the button blue.
        while (LevelFillImage.fillAmount == 1)
        {
            SpinnerButtonImage.color = BLUE;
            yield return new WaitForSeconds(0.25f);
            SpinnerButtonImage.color = YELLOW;
            yield return new WaitForSeconds(0.25f);
        }
        SpinnerButtonImage.color = BLUE;
        yield return null;
    }

    void LoadPrefValues()
    {
        for (int i = 0; i < Spinners.Length; i++)
        {
            // Child 1 of each entry is its buy button; for a saved unlock, its Button component is
            // removed and its image becomes a selection marker hidden with alpha 0.
            if (PPM.LoadSpinnerUnlocked(i) == 1 && Spinners[i].transform.GetChild(1) != null)
            {
                Destroy(Spinners[i].transform.GetChild(1).GetComponent<Button>());
                Spinners[i].transform.GetChild(1).GetComponent<Image>().sprite = SpinnerSelectedSprite;
                Color newColor = Spinners[i].transform.GetChild(1).GetComponent<Image>().color;
                newColor.a = 0;
                Spinners[i].transform.GetChild(1).GetComponent<Image>().color = newColor;
            }

        }
    }

    void PopulateSpinnersArray()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        for (int i = 0; i < Spinners.Length; i++)
        {
            // Entries past the configured spinner list keep their current image and are stored
            // without loading one.
            if (i < Global.settings.fidgetSpinners.Count)   //if there are spinners left
            {
                // The image bytes come from the activity's getByteArray by index; LoadImage
                // decodes them and replaces the 64x64 starting size.
                AndroidJavaObject imageBytes = currentActivity.Call<AndroidJavaObject>("getByteArray", i);
                byte[] bytes = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(imageBytes.GetRawObject());
                Texture2D texture = new Texture2D(64, 64, TextureFormat.RGB24, false);
                texture.LoadImage(bytes);
                // Pivot at the centre, 100 pixels per unit.
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);

                transform.GetChild(i).GetChild(0).GetComponent<Image>().sprite = sprite;
                Spinners[i] = transform.GetChild(i).gameObject;
            }
            else
            {
                Spinners[i] = transform.GetChild(i).gameObject;
            }
        }



    }

    void AddListeners()
    {
        int i = 0;
        foreach (GameObject SpinnerButton in Spinners)  //Preview buttons
        {
            // Copying i into k gives each lambda its own index instead of the shared counter's
            // final value.
            int k = i; //we need this local variable for closure purposes
            SpinnerButton.GetComponent<Button>().onClick.AddListener(() => { SetSpinnerSprite(k); });
            i++;
        }

        int j = 0;
        foreach (GameObject SpinnerButton in Spinners)  //buy buttons
        {
            int k = j; //we need this local variable for closure purposes
            SpinnerButton.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { UnlockSpinner(k); });
            j++;
        }
    }
    void UnlockSpinner(int i)
    {
        // Indices past the configured list only empty the bar, with no unlock.
        if (i >= Global.settings.fidgetSpinners.Count) //There is no point of filling the bar if there is no spinners left
        {
            LevelFillImage.fillAmount = 0;
            return;
        }

        // Only the entry that matches the current level unlocks: after the bar fills at level 2,
        // spinnerLevel is 3 and index 2 is accepted; clicks on any other entry do nothing.
        if (i == spinnerLevel - 1 && Spinners[i].transform.GetChild(1) != null)
        {
            Destroy(Spinners[i].transform.GetChild(1).GetComponent<Button>());
            Spinners[i].transform.GetChild(1).GetComponent<Image>().sprite = SpinnerSelectedSprite;
            Color newColor = Spinners[i].transform.GetChild(1).GetComponent<Image>().color;
            newColor.a = 1;
            Spinners[i].transform.GetChild(1).GetComponent<Image>().color = newColor;

            SetSpinnerSprite(i);
            LevelFillImage.fillAmount = 0;
            levelAdded = false;
            // The level and the unlocked index are saved here, not when the bar fills.
            PPM.SaveSpinnerLevel(spinnerLevel);
            PPM.SaveSpinnerUnlocked(i);
        }
    }

    void SetSpinnerSprite(int buttonId)
    {

        // Child 0 holds the preview sprite, which is copied to the main spinner; child 1's marker
        // is shown on the chosen entry.
        MainSpinnerImage.sprite = Spinners[buttonId].transform.GetChild(0).GetComponent<Image>().sprite;
        Spinners[buttonId].transform.GetChild(1).GetComponent<Image>().sprite = SpinnerSelectedSprite;
        Color newColor = Spinners[buttonId].transform.GetChild(1).GetComponent<Image>().color;
        newColor.a = 1;
        Spinners[buttonId].transform.GetChild(1).GetComponent<Image>().color = newColor;

        // Markers are hidden on every other index below spinnerLevel, and the loop stops at the
        // end of the configured spinner list.
        for (int i = 0; i < spinnerLevel; i++)
        {
            if (i >= Global.settings.fidgetSpinners.Count)
                return;
            if (i!= buttonId)
            {
                Color newColor2 = Spinners[i].transform.GetChild(1).GetComponent<Image>().color;
                newColor2.a = 0;
                Spinners[i].transform.GetChild(1).GetComponent<Image>().color = newColor2;
            }
        }

    }
}
