/*
 * Plain data that SaveManager writes to XML and reads back. XmlSerializer stores the public
 * fields, and the field initializers give a new save its defaults: an empty skin list and
 * isFirstPlay set to true.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveState
{
    [Serializable]
    public class SkinStatus
    {
        public string name;
        public bool isLocked;
    }

    public List<SkinStatus> skinsStatus = new List<SkinStatus>();
    public string equippedSkinName;

    public int totalKillCount;

    public int bestKill;
    public int bestScore;
    public int bestSurviveTime;
    public int bestMaxCombo;

    public int lastKill;
    public int lastScore;
    public int lastSurviveTime;
    public int lastMaxCombo;

    public int socialButtonNextId;
    public bool isFirstPlay = true;
    public int defaultSkinColorId;

    public int interstitialCount;
    public int rewardedCount;
    public int unlockedSkinCount;

    public bool facebookLiked;
    public bool twitterFollowed;
    public bool youtubeSubscribed;
}
