/*
 * Shares a screenshot: the shop panel is closed, the frame is captured to a PNG under
 * persistentDataPath, and outside the editor an Android send intent carrying the file and a text
 * message is started from the current activity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class TakeScreenshot : MonoBehaviour
{
    [Header("Managers")]
    public ShopManager SM;

    /// <summary>
    /// Stays set for the whole coroutine, so repeated taps cannot start captures that overlap.
    /// </summary>
    bool isProcessing;
    public float startX;
    public float startY;
    public int valueX;
    public int valueY;
    public void shareScreenshot()
    {
        if (!isProcessing)
        {
            StartCoroutine(captureScreenshot());
        }
    }

    public IEnumerator captureScreenshot()
    {

        isProcessing = true;
        SM.CloseShopPanelMethod();
        // The one-second wait gives the shop time to close; WaitForEndOfFrame is needed so that
        // ReadPixels reads the fully rendered screen.
        yield return new WaitForSeconds(1f);
        // Take screenshot
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        // File names have one-second resolution, so two captures within the same second write to
        // the same path.
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(destination, dataToSave);


        // In the editor the file is only saved.
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);


            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Have a look at my new Fidget Spinner in Android! Download from https://play.google.com/store/apps/details?id=com.example.fidgetspinner");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty);
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("startActivity", intentObject);

        }
        isProcessing = false;
    }
}
