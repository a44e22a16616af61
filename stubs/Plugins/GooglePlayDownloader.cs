// Stands in for the Google Play OBB downloader plugin: this is not an Android device, so there is no expansion storage and nothing to fetch.
public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    /// <summary>Null: no external storage.</summary>
    public static string GetExpansionFilePath()
    {
        return null;
    }

    /// <summary>Null: no main expansion file under expansionFilePath.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    /// <summary>Null: no patch expansion file under expansionFilePath.</summary>
    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        UnityEngine.Debug.Log("GooglePlayDownloader: no store to fetch the expansion file from");
    }
}
