/*
 * Drives the player's Cat from GameManager's joystick and buttons, and copies the Cat's stats into
 * GameManager every frame. Awake finds the Cat that all other methods use, so it must run first.
 * Update moves the cat and, while it lives, adds to the survive time and mirrors score, level,
 * size and max health. Attack builds combos on a timer that Update keeps running down. UseUltimate
 * looks up the cost and length of the equipped skin's skill, spends the cat's pieces and applies
 * the instant effects itself.
 */
using UnityEngine;

// The player's cat: the joystick, the attack and ultimate buttons, and the stats GameManager shows.
public class PlayerController : MonoBehaviour
{
    public Camera gameCamera;

    public float initialZoomFactor;
    public float minZoomValue;

    /// <summary>
    /// Best combo of this run; it only ever rises, and each new best is pushed to GameManager and
    /// to its combo text.
    /// </summary>
    public int maxComboCount;
    public bool isStartingFromRevive;

    Cat cat;
    int comboCount;
    /// <summary>
    /// Seconds left for the next hit to extend the combo; at zero or below, the next hit starts a
    /// new combo at 1.
    /// </summary>
    float comboTimer;

    void Awake()
    {
        cat = GetComponent<Cat>();
    }

    void Update()
    {
        GameManager gameManager = GameManager.Instance;

        // Counted down before the death check, so a combo can run out while the cat is dead.
        comboTimer -= Time.deltaTime;

        if (cat.isDead)
            return;

        cat.Move(new Vector3(gameManager.joyStick.HorizintalAxis.Value, gameManager.joyStick.VerticalAxis.Value, 0));

        // Only reached while the cat lives, so playerDieTime sums the seconds spent alive.
        gameManager.playerDieTime += Time.deltaTime;
        gameManager.playerScore = cat.score;
        gameManager.playerCurrentLevel = cat.level;
        gameManager.playerBodySize = cat.bodySize;
        gameManager.playerMaxHealth = cat.maxHealth;
    }

    // The attack button. Hits within initialComboTimer of each other make a combo.
    public void Attack()
    {
        // When Punch returns false, nothing is counted and the timer is not refreshed.
        if (cat.isDead || !cat.Punch())
            return;

        // With initialComboTimer 1, hits at 0s, 0.5s and 1.8s give counts 1, 2, then 1 again,
        // because the timer has fallen to -0.3 by the third hit.
        comboCount = comboTimer > 0 ? comboCount + 1 : 1;
        comboTimer = GameManager.Instance.initialComboTimer;

        // Strictly greater, so matching the best does not touch the stored value or the text.
        if (comboCount > maxComboCount)
        {
            maxComboCount = comboCount;
            GameManager.Instance.playerMaxCombo = maxComboCount;
            GameManager.Instance.playerboardComboText.text = maxComboCount.ToString();
        }
    }

    // The ultimate button: spends the pieces that the skin's skill asks for, and the skill does its effect,
    // at once or for its time.
    public void UseUltimate()
    {
        GameManager gameManager = GameManager.Instance;
        SkinController.SkillType skillType = cat.equippedSkin.skillType;
        int pieceCount;
        float time = 0;

        // Only SPEED, ARMOR, RAGE, SPIN and INVISIBLE set a time; the rest leave it 0. MEGA_PUNCH
        // has no case of its own and takes the big-punch cost from default.
        switch (skillType)
        {
            case SkinController.SkillType.SPEED:
                pieceCount = gameManager.pieceCountForSpeedUltimate;
                time = gameManager.ultimateSpeedTime;
                break;

            case SkinController.SkillType.ARMOR:
                pieceCount = gameManager.pieceCountForArmorUltimate;
                time = gameManager.ultimateArmorTime;
                break;

            case SkinController.SkillType.DASH:
                pieceCount = gameManager.pieceCountForDashUltimate;
                break;

            case SkinController.SkillType.DOUBLE_PUNCH:
                pieceCount = gameManager.pieceCountForDoublePunchUltimate;
                break;

            case SkinController.SkillType.HEALTH:
                pieceCount = gameManager.pieceCountForHealthUltimate;
                break;

            case SkinController.SkillType.RAGE:
                pieceCount = gameManager.pieceCountForRageUltimate;
                time = gameManager.rageDuration;
                break;

            case SkinController.SkillType.SPIN:
                pieceCount = gameManager.pieceCountForSpinUltimate;
                time = gameManager.spinDuration;
                break;

            case SkinController.SkillType.INVISIBLE:
                pieceCount = gameManager.pieceCountForInvisibleUltimate;
                time = gameManager.invisibleAnimTime;
                break;

            default:
                pieceCount = gameManager.pieceCountForBigPunchUltimate;
                break;
        }

        // The cost is looked up before this check; a dead cat or one with too few pieces spends
        // nothing, and no effect plays.
        if (cat.isDead || cat.ultimatePieceCount < pieceCount)
            return;

        cat.ultimatePieceCount -= pieceCount;
        cat.ultimateClickCount++;
        // Gets the skill's length, or 0 for DASH, DOUBLE_PUNCH, HEALTH and MEGA_PUNCH.
        cat.ultimateTimer = time;
        gameManager.UltimateTextAnim(skillType);

        if (skillType == SkinController.SkillType.DASH)
        {
            // The target is the joystick direction normalized, times dashDistance from the current
            // spot; a centred stick normalizes to zero, so the target is the cat's own position.
            cat.MoveTo(transform.position + new Vector3(gameManager.joyStick.HorizintalAxis.Value, gameManager.joyStick.VerticalAxis.Value, 0).normalized * gameManager.dashDistance);
            cat.Hit(1);
        }
        else if (skillType == SkinController.SkillType.DOUBLE_PUNCH)
        {
            // One punch that hits twice.
            cat.Hit(2);
        }
        else if (skillType == SkinController.SkillType.MEGA_PUNCH)
        {
            cat.Hit(gameManager.bigPunchScaleConstant);
        }
        else if (skillType == SkinController.SkillType.HEALTH)
        {
            cat.health = cat.maxHealth;
        }
    }

    // The revived player starts again at the score, size, health and level it had.
    public void getPreviousLevel(int score, float bodySize, float maxHealth, int level)
    {
        cat.score = score;
        cat.bodySize = bodySize;
        cat.maxHealth = maxHealth;
        cat.health = maxHealth;
        cat.level = level;
        // Scale follows bodySize on every axis, so 1.5 gives (1.5, 1.5, 1.5).
        transform.localScale = Vector3.one * bodySize;
    }
}
