using UnityEngine;
using UnityEngine.UI;

// A cat of the arena, the player's or one that AIManager moves. Reach and touch are distances measured against bodySize.
public class Cat : MonoBehaviour
{
    public int catId;
    public string catName;

    public Text playerName;
    public GameObject firstRankCursor;

    public int score;
    public int level = 1;
    public int ultimatePieceCount;

    public float bodySize;
    public float health;
    public float maxHealth;

    public bool isDead;
    public bool isReviving;

    public int ultimateClickCount;
    public float ultimateTimer;

    public SkinController equippedSkin;

    float punchTimer;
    SkinController gameSkin;

    // Play with a random skin: picked at once, so that the start of the game names it.
    public bool playWithRandomSkin
    {
        set
        {
            if (value)
                equippedSkin = GameManager.Instance.skinsList[Random.Range(0, GameManager.Instance.skinsList.Count)];
        }
    }

    // A cat comes into the arena small, at no score; the revived player with the skin of its game.
    void OnEnable()
    {
        GameManager gameManager = GameManager.Instance;

        isDead = false;
        score = 0;
        level = 1;
        ultimatePieceCount = 0;
        ultimateTimer = 0;
        bodySize = gameManager.minBodySize;
        maxHealth = gameManager.catMinHealth;
        health = maxHealth;
        transform.localScale = Vector3.one * bodySize;

        if (this == gameManager.player && isReviving)
            equippedSkin = gameSkin;
    }

    // After the player's game, the saved skin is equipped again.
    void OnDisable()
    {
        if (this == GameManager.Instance.player)
        {
            gameSkin = equippedSkin;
            equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName);
        }
    }

    // The whirlwind hits every cat within ultimateRange once every punchAttackTime.
    void Update()
    {
        punchTimer -= Time.deltaTime;
        ultimateTimer -= Time.deltaTime;

        if (IsUsing(SkinController.SkillType.SPIN) && punchTimer <= 0)
        {
            punchTimer = GameManager.Instance.punchAttackTime;

            foreach (Cat cat in AIManager.Instance.cats)
            {
                if (cat != this && cat.IsAlive() && Vector3.Distance(cat.transform.position, transform.position) <= GameManager.Instance.ultimateRange)
                    cat.TakeDamage(GameManager.Instance.catTakeDamageSlot, this);
            }
        }
    }

    public void SetName(string newName)
    {
        catName = newName;
        playerName.text = newName;
        name = newName;
    }

    public bool IsAlive()
    {
        return !isDead && gameObject.activeInHierarchy;
    }

    // Whether the ultimate of that skill is still going on.
    public bool IsUsing(SkinController.SkillType skillType)
    {
        return ultimateTimer > 0 && equippedSkin != null && equippedSkin.skillType == skillType;
    }

    // Moves at catMovementSpeed, ultimateSpeedFactor times as fast in a sprint.
    public void Move(Vector3 direction)
    {
        GameManager gameManager = GameManager.Instance;

        MoveTo(transform.position + direction * gameManager.catMovementSpeed * (IsUsing(SkinController.SkillType.SPEED) ? gameManager.ultimateSpeedFactor : 1) * Time.deltaTime);
    }

    // Kept inside the map.
    public void MoveTo(Vector3 position)
    {
        GameManager gameManager = GameManager.Instance;

        position.x = Mathf.Clamp(position.x, gameManager.min_x_position, gameManager.max_x_position);
        position.y = Mathf.Clamp(position.y, gameManager.min_y_position, gameManager.max_y_position);
        transform.position = position;
    }

    public void Collect(Piece piece)
    {
        ultimatePieceCount++;
        AddScore(piece.score);
    }

    // The score gives the level; the size grows within the level up to its maxBodySize, and the health with the size.
    public void AddScore(int points)
    {
        GameManager gameManager = GameManager.Instance;

        score += points;

        while (level < gameManager.levels.Count && score >= gameManager.levels[level - 1].limitScore)
            level++;

        float levelStartScore = level > 1 ? gameManager.levels[level - 2].limitScore : 0;
        float levelStartSize = level > 1 ? gameManager.levels[level - 2].maxBodySize : gameManager.minBodySize;
        GameManager.Level current = gameManager.levels[level - 1];

        bodySize = Mathf.Lerp(levelStartSize, current.maxBodySize, (score - levelStartScore) / (current.limitScore - levelStartScore));
        transform.localScale = Vector3.one * bodySize;

        float newMaxHealth = Mathf.Lerp(gameManager.catMinHealth, gameManager.catMaxHealth, (bodySize - gameManager.minBodySize) / (gameManager.maxBodySize - gameManager.minBodySize));
        health += newMaxHealth - maxHealth;
        maxHealth = newMaxHealth;
    }

    // Punches the nearest cat in reach, once every punchAttackTime, or at any time in a rage; tells whether it hit.
    public bool Punch()
    {
        if (punchTimer > 0 && !IsUsing(SkinController.SkillType.RAGE))
            return false;

        return Hit(1);
    }

    // A punch at once, of damageFactor times the damage; an invisible cat is not hit.
    public bool Hit(float damageFactor)
    {
        Cat target = null;
        float nearest = float.MaxValue;

        foreach (Cat cat in AIManager.Instance.cats)
        {
            float distance = Vector3.Distance(cat.transform.position, transform.position);

            if (cat != this && cat.IsAlive() && !cat.IsUsing(SkinController.SkillType.INVISIBLE) && distance <= bodySize + cat.bodySize && distance < nearest)
            {
                target = cat;
                nearest = distance;
            }
        }

        if (target == null)
            return false;

        punchTimer = GameManager.Instance.punchAttackTime;
        target.TakeDamage(GameManager.Instance.catTakeDamageSlot * damageFactor, this);
        return true;
    }

    // Nothing is taken behind the energy shield.
    public void TakeDamage(float damage, Cat attacker)
    {
        if (isDead || IsUsing(SkinController.SkillType.ARMOR))
            return;

        health -= damage;

        if (health <= 0)
            Die(attacker);
    }

    // The killer takes the score and a kill. The player's death ends the game; another cat comes back elsewhere.
    void Die(Cat killer)
    {
        GameManager gameManager = GameManager.Instance;

        isDead = true;
        killer.AddScore(score);

        if (killer == gameManager.player)
        {
            gameManager.playerKillCount++;
            SaveManager.Instance.AddKill();
        }

        if (this == gameManager.player)
        {
            gameManager.StartCoroutine(gameManager.getDeadSceneCourutine());
        }
        else
        {
            gameObject.SetActive(false);
            PoolManager.Instance.Spawn("Cat");
        }
    }
}
