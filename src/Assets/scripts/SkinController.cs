/*
 * Holds one skin's look, its skill and its unlock conditions, and answers the card's buttons.
 * equipSkin saves the skin's name and hands the skin to the player. unlockSkin clears the lock
 * both here and in the save. watchAd passes the card's name, its ad count and the card itself to
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

// A skin's card in the skins screen.
public class SkinController : MonoBehaviour
{
    public enum SkillType
    {
        SPEED,
        ARMOR,
        DASH,
        DOUBLE_PUNCH,
        HEALTH,
        RAGE,
        SPIN,
        INVISIBLE,
        MEGA_PUNCH
    }

    public string skinName;
    public string header;

    public Color skinColor;
    public Color punchColor;
    public Color backgroundColor;

    public SkillType skillType;

    public bool isLocked;
    public bool isDefaultSkin;

    [Header("Unlock Conditions")]
    public int adWatchCount;
    public int killProgressCount;
    public int oneGameKillCount;
    public int scoreCount;
    public int surviveTime;
    public int maxComboCount;
    public bool isLikeFacebookSkin;
    public bool isFollowTwitterSkin;
    public bool isYoutubeSkin;

    [Header("Card")]
    public Image background;
    public Image circleBackgroundFront;
    public Image circleBackgroundBack;
    public Image miniSkillIcon;
    public Text nameText;

    public void equipSkin()
    {
        // A locked skin is ignored silently, with neither the save nor the player changed.
        if (isLocked)
            return;

        SaveManager.Instance.SetEquippedSkinName(skinName);
        GameManager.Instance.player.equippedSkin = this;
    }

    public void unlockSkin()
    {
        isLocked = false;
        SaveManager.Instance.UnlockSkin(skinName);
    }

    // The card's watch-ad button.
    public void watchAd()
    {
        GameManager.Instance.GetSkinAdPanel(skinName, adWatchCount, this);
    }
}
