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
    public bool playWithRandomSkin;

    public int ultimateClickCount;

    public SkinController equippedSkin;

    float punchTimer;

    // A cat comes into the arena small, at no score; the player with its saved skin, or a random one for this game.
    void OnEnable()
    {
        GameManager gameManager = GameManager.Instance;

        isDead = false;
        score = 0;
        level = 1;
        ultimatePieceCount = 0;
        bodySize = gameManager.minBodySize;
        maxHealth = gameManager.catMinHealth;
        health = maxHealth;
        transform.localScale = Vector3.one * bodySize;

        if (this == gameManager.player && !isReviving)
        {
            if (playWithRandomSkin)
                equippedSkin = gameManager.skinsList[Random.Range(0, gameManager.skinsList.Count)];
            else
                equippedSkin = gameManager.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName);

            playWithRandomSkin = false;
        }
    }

    void Update()
    {
        punchTimer -= Time.deltaTime;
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

    // Moves at catMovementSpeed, kept inside the map.
    public void Move(Vector3 direction)
    {
        GameManager gameManager = GameManager.Instance;
        Vector3 position = transform.position + direction * gameManager.catMovementSpeed * Time.deltaTime;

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

    // Punches the nearest cat in reach, once every punchAttackTime; tells whether it hit.
    public bool Punch()
    {
        if (punchTimer > 0)
            return false;

        Cat target = null;
        float nearest = float.MaxValue;

        foreach (Cat cat in AIManager.Instance.cats)
        {
            float distance = Vector3.Distance(cat.transform.position, transform.position);

            if (cat != this && cat.IsAlive() && distance <= bodySize + cat.bodySize && distance < nearest)
            {
                target = cat;
                nearest = distance;
            }
        }

        if (target == null)
            return false;

        punchTimer = GameManager.Instance.punchAttackTime;
        target.TakeDamage(GameManager.Instance.catTakeDamageSlot, this);
        return true;
    }

    public void TakeDamage(float damage, Cat attacker)
    {
        if (isDead)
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
