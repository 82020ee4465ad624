/*
 * Opens the game's social pages through Application.OpenURL and exposes the session count stored
 * in PlayerPrefs. Awake sets the static instance.
 */
using UnityEngine;

namespace DalraVo
{
    public class Utils : MonoBehaviour
    {
        public static Utils instance;

        public static string StorePageURL = "https://play.google.com/store/apps/details?id=com.dalravo.facepunch";
        public static string StorePageURLRate = "market://details?id=com.dalravo.facepunch";

        public string facebookPageURL = "https://www.facebook.com/facepunchio";
        public string twitterPageURL = "https://twitter.com/facepunchio";
        public string youtubePageURL = "https://www.youtube.com/channel/facepunchio";

        // Counted by GameManager at every start.
        public int SessionCount
        {
            // GetInt returns 0 for a key that was never written, so a first run reads 0.
            get { return PlayerPrefs.GetInt("SessionCount"); }
        }

        void Awake()
        {
            instance = this;
        }

        public void OpenFacebookPage()
        {
            Application.OpenURL(facebookPageURL);
        }

        public void OpenTwitterPage()
        {
            Application.OpenURL(twitterPageURL);
        }

        public void OpenYoutubePage()
        {
            Application.OpenURL(youtubePageURL);
        }
    }
}
