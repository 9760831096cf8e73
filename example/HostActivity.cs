// Stand-in for the Android activity that hosts the game: it serves params.json and the placeholder images
// shipped beside this example, sends the parameters to the game, and reports what the game asks of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using android.content;
using com.unity3d.player;
using UnityEngine;

public class HostActivity
{
    public string parameters = Read("params.json");
    readonly Dictionary<string, byte[]> images = new[] { "spinner0.png", "spinner1.png", "spinner2.png", "background.png" }
        .ToDictionary(name => name, name => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, name)));

    static string Read(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name));

    public void SendParameters()
    {
        UnityPlayer.UnitySendMessage("GameController", "setPackagename", "com.example.fidgetspinner");
        UnityPlayer.UnitySendMessage("GameController", "loadParams", parameters);
    }

    public string ImageName(byte[] image) => images.FirstOrDefault(i => i.Value == image).Key ?? "none";

    public byte[] getByteArray(int index) => images["spinner" + index + ".png"];
    public byte[] getBackground() => images["background.png"];
    public void showInterstitial() => Engine.Reports.Add("interstitial ad");
    public void startActivity(Intent intent) => Engine.Reports.Add("intent " + intent);
}
