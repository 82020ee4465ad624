// Stand-in for the Ultimate Mobile (UM_ShareUtility) and Mobile Native Popups (MNP) plug-ins:
// what would be shared or shown is written to the log.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void FacebookShare(string text, Texture2D texture)
    {
        Debug.Log("Share on Facebook: " + text + (texture == null ? "" : " [picture " + texture.width + "x" + texture.height + "]"));
    }

    public static void TwitterShare(string text, Texture2D texture)
    {
        Debug.Log("Share on Twitter: " + text + (texture == null ? "" : " [picture " + texture.width + "x" + texture.height + "]"));
    }

    public static void ShareMedia(string caption, string text)
    {
        Debug.Log("Share (" + caption + "): " + text);
    }
}

public static class MNP
{
    public static void ShowPreloader(string title, string message)
    {
        Debug.Log("Preloader: " + title + " " + message);
    }

    public static void HidePreloader()
    {
        Debug.Log("Preloader hidden");
    }
}
