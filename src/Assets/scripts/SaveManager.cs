/*
 * Holds the game's SaveState and stores it as XML in a single PlayerPrefs string. Awake loads the
 * stored state, or starts a fresh one when nothing is stored yet. Each setter changes one field
 * and saves at once, so the stored copy follows every change.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;

    public SaveState state;

    void Awake()
    {
        Instance = this;
        Load();
    }

    public void Save()
    {
        StringWriter writer = new StringWriter();
        // Serializes the whole state on every call, so each setter costs a full XML write.
        new XmlSerializer(typeof(SaveState)).Serialize(writer, state);
        PlayerPrefs.SetString("save", writer.ToString());
    }

    public void Load()
    {
        // PlayerPrefs.GetString returns an empty string for a key that was never written, which is
        // how a first run is recognised.
        if (PlayerPrefs.GetString("save") == string.Empty)
            state = new SaveState();
        else
            state = (SaveState)new XmlSerializer(typeof(SaveState)).Deserialize(new StringReader(PlayerPrefs.GetString("save")));
    }

    // A new skin keeps the lock state that it has in the scene.
    public void AddSkinStatus(string skinName)
    {
        SaveState.SkinStatus skinStatus = new SaveState.SkinStatus();
        skinStatus.name = skinName;
        // If no skin in GameManager's list has this name, Find gives null and reading isLocked
        // throws before anything is added or saved.
        skinStatus.isLocked = GameManager.Instance.skinsList.Find(x => x.skinName == skinName).isLocked;
        state.skinsStatus.Add(skinStatus);
        Save();
    }

    public void UnlockSkin(string skinName)
    {
        // Throws when the name was never added with AddSkinStatus, because Find then gives null.
        state.skinsStatus.Find(x => x.name == skinName).isLocked = false;
        Save();
    }

    public void SetEquippedSkinName(string skinName)
    {
        state.equippedSkinName = skinName;
        Save();
    }

    public void AddKill()
    {
        state.totalKillCount++;
        Save();
    }

    public void SetLastKill(int value)
    {
        state.lastKill = value;
        Save();
    }

    public void SetLastScore(int value)
    {
        state.lastScore = value;
        Save();
    }

    public void SetLastSurviveTime(int value)
    {
        state.lastSurviveTime = value;
        Save();
    }

    public void SetLastMaxCombo(int value)
    {
        state.lastMaxCombo = value;
        Save();
    }

    public void SetBestKill(int value)
    {
        state.bestKill = value;
        Save();
    }

    public void SetBestScore(int value)
    {
        state.bestScore = value;
        Save();
    }

    public void SetBestSurviveTime(int value)
    {
        state.bestSurviveTime = value;
        Save();
    }

    public void SetBestMaxCombo(int value)
    {
        state.bestMaxCombo = value;
        Save();
    }

    public void SetFirstPlay(bool value)
    {
        state.isFirstPlay = value;
        Save();
    }

    public void AddInterstitialCount()
    {
        state.interstitialCount++;
        Save();
    }

    public void AddRewardedCount()
    {
        state.rewardedCount++;
        Save();
    }

    public void AddUnlockedSkinCount()
    {
        state.unlockedSkinCount++;
        Save();
    }

    // Each social button leads to the next one: Facebook, Twitter, YouTube, and round again.
    public void LikeFacebook()
    {
        state.facebookLiked = true;
        state.socialButtonNextId = 1;
        Save();
    }

    public void FollowTwitter()
    {
        state.twitterFollowed = true;
        state.socialButtonNextId = 2;
        Save();
    }

    public void SubscribeYoutube()
    {
        state.youtubeSubscribed = true;
        state.socialButtonNextId = 0;
        Save();
    }
}
