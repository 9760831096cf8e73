using SimpleJSON;

// The host's parameters, set by GameController.loadParams and read by the managers.
public class Global
{
    public class Settings
    {
        public JSONNode allText;
        public JSONNode appColors;
        public JSONArray fidgetSpinners;
    }

    public static string jsonData;
    public static Settings settings = new Settings();
}
