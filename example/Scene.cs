// The host's part that Unity would do: builds in code the scene that Unity would load for GameManager.cs,
// with the objects and the inspector values that a scene holds. The program and the tests load this same scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using DalraVo;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets._2D;

/// <summary>
/// Build has to finish before Engine.Load runs, because Program.Main calls Scene.Build and then
/// Engine.Load. That way every object and inspector value below is in place first.
/// </summary>
public static class Scene
{
    // Which objects stand inside which, so that a screen hides what is on it.
    static string[] layout =
    {
        "mainScene: mainSceneInputField playerNameInput",
        "deadScene: deadSceneInputField currentPlayerNameInput defaultPlayButton rateButton shareGameButton facebookLikeButton twitterLikeButton youtubeButton skinsButtonNewIcon lastKillText lastPlayerScoreText lastSurviveTimeText lastMaxComboText bestKillText bestPlayerScoreText bestSurviveTimeText bestMaxComboText",
        "inGameScene: leaderBoard playerboard playerboardKillText playerboardTimeText playerboardComboText ultimateText takeScreenshotButton tempScreenshotParent joyStick attackButton ultimateButton",
        "tutorialScene: tutorialMobileAttack tutorialMobileUltimate",
        "getPreviousLevelPopup: reviveScoreText reviveKillText",
        "skinsScene: skinsParent watchSkinAdPanel skinsExitButton skillTutorialPopup",
        "watchSkinAdPanel: skinAdWaitingPanel skinAdReadyPanel skinAdCharacterName skinAdWatchProgressText skinAdWaitDescriptionText skinAdWatchCountText",
        "skinAdWaitingPanel: skinAdCooldownText",
        "skinUnlockedScreen: unlockedSkinNameText",
        "skillTutorialPopup: skillTutorialTitleText",
        "screenShotPopUp: screenshotImage",
        "tempScreenshotParent: screenshotTempImage"
    };

    /// <summary>
    /// The order of steps matters. Fields set by hand here must come before Fill(gameManager),
    /// because Fill only creates fields that are still null. skinsParent must exist before the Skin
    /// calls, which put each skin under it. The layout loop must come last, because it reads fields
    /// that Fill creates. Returns the GameManager it built.
    /// </summary>
    public static GameManager Build()
    {
        // Each manager gets its own GameObject, and the constructor adds the component of the
        // given type to it.
        new GameObject("SaveManager", typeof(SaveManager));
        new GameObject("AdManager", typeof(AdManager));
        new GameObject("SocialPlatformsManager", typeof(SocialPlatformsManager));
        new GameObject("CaptureScreenshot", typeof(CaptureScreenshot)).GetComponent<CaptureScreenshot>().logo = new Texture2D(128, 32);
        new GameObject("Utils", typeof(Utils));
        new GameObject("AIManager", typeof(AIManager));

        // The cat prefab carries a Cat with a playerName Text child and a firstRankCursor child.
        // The Cat pool below and the player at Instantiate are both made from it, so they share
        // this shape.
        GameObject catPrefab = new GameObject("Cat", typeof(Cat));
        catPrefab.SetActive(false);
        catPrefab.GetComponent<Cat>().playerName = Child("playerName", catPrefab.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        catPrefab.GetComponent<Cat>().firstRankCursor = Child("firstRankCursor", catPrefab.transform);
        catPrefab.GetComponent<Cat>().catName = string.Empty;

        GameObject piecePrefab = new GameObject("Piece", typeof(Piece));
        piecePrefab.SetActive(false);
        // Each piece is worth 10 points through Cat.Collect and AddScore. With the Kitten limit of
        // 100, the tenth piece takes a cat from score 90 to 100, and AddScore moves it to level 2.
        piecePrefab.GetComponent<Piece>().score = 10;

        PoolManager poolManager = new GameObject("PoolManager", typeof(PoolManager)).GetComponent<PoolManager>();
        // The tags are the keys looked up elsewhere. AIManager and Program.Show read
        // poolDictionary["Piece"], and Cat.Die spawns "Cat". The pool sizes are 25 and 250.
        poolManager.pools = new List<PoolManager.Pool>
        {
            new PoolManager.Pool { tag = "Cat", prefab = catPrefab, size = 25 },
            new PoolManager.Pool { tag = "Piece", prefab = piecePrefab, size = 250 }
        };

        // The player is an instance of the cat prefab, so it has the same Cat and children, with a
        // PlayerController added on top.
        GameObject player = UnityEngine.Object.Instantiate(catPrefab);
        player.name = "Player";
        PlayerController playerController = player.AddComponent<PlayerController>();
        playerController.initialZoomFactor = 10;
        playerController.minZoomValue = 20;

        // The camera is a child of the rig at z -10. Program.Show reads gameCamera's
        // orthographicSize and position to decide what is in view.
        GameObject cameraRig = new GameObject("CameraRig", typeof(Follow2DCamera));
        cameraRig.transform.position = new Vector3(0, 0, -10);
        playerController.gameCamera = Child("Main Camera", cameraRig.transform, typeof(Camera)).GetComponent<Camera>();

        GameManager gameManager = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        gameManager.player = player.GetComponent<Cat>();
        gameManager.playerController = playerController;

        // Cat.MoveTo clamps positions to these bounds, so a cat at x 49.9 moving right stops at
        // 50. The map spans 100 units each way, the same as mapRange.
        gameManager.max_x_position = 50;
        gameManager.max_y_position = 50;
        gameManager.min_x_position = -50;
        gameManager.min_y_position = -50;
        gameManager.mapRange = 100;
        gameManager.cameraChangeTargetCooldown = 5;
        // Cat.AddScore maps body size 1 to 3 onto max health 100 to 300. A cat of size 2 is (2 -
        // 1) / (3 - 1) = 0.5 of the way, so its max health is 200.
        gameManager.minBodySize = 1;
        gameManager.maxBodySize = 3;
        gameManager.catMovementSpeed = 8;
        gameManager.catMinHealth = 100;
        gameManager.catMaxHealth = 300;
        // Outside a rage, a punch lands at most every 0.5 s for 10 damage. A new cat with 100
        // health therefore dies after ten hits, which is five seconds of one cat punching. The
        // spin ultimate in Cat.Update uses the same period and damage.
        gameManager.punchAttackTime = .5f;
        gameManager.catTakeDamageSlot = 10;
        gameManager.initialComboTimer = 1;
        gameManager.pieceCountForSpeedUltimate = 10;
        gameManager.pieceCountForDashUltimate = 10;
        gameManager.pieceCountForArmorUltimate = 15;
        gameManager.pieceCountForDoublePunchUltimate = 15;
        gameManager.pieceCountForHealthUltimate = 20;
        gameManager.pieceCountForRageUltimate = 20;
        gameManager.pieceCountForSpinUltimate = 25;
        gameManager.pieceCountForInvisibleUltimate = 25;
        gameManager.pieceCountForBigPunchUltimate = 30;
        // In a speed ultimate, Cat.Move doubles catMovementSpeed from 8 to 16 units a second. The
        // spin hits cats within ultimateRange, which is 3 units.
        gameManager.ultimateSpeedFactor = 2;
        gameManager.ultimateSpeedTime = 3;
        gameManager.ultimateArmorTime = 3;
        gameManager.dashDistance = 8;
        gameManager.rageDuration = 3;
        gameManager.spinDuration = 3;
        gameManager.ultimateRange = 3;
        gameManager.invisibleAnimTime = 3;
        gameManager.bigPunchScaleConstant = 3;
        gameManager.closeToastText = "Press back again to exit";
        gameManager.backButtonCooldown = 2;
        gameManager.colorList = new List<Color> { new Color(.9f, .2f, .2f), new Color(.2f, .7f, .2f), new Color(.2f, .4f, .9f), new Color(.9f, .8f, .1f) };
        // Cat.AddScore walks these levels in order. At score 200 a cat is level 2 (100 <= 200 <
        // 300), and its size is Lerp(1.3, 1.7, (200 - 100) / (300 - 100)) = 1.5. That gives max
        // health Lerp(100, 300, 0.25) = 150. The last level's maxBodySize equals maxBodySize
        // above.
        gameManager.levels = new List<GameManager.Level>
        {
            new GameManager.Level { levelName = "Kitten", limitScore = 100, maxBodySize = 1.3f },
            new GameManager.Level { levelName = "Alley Cat", limitScore = 300, maxBodySize = 1.7f },
            new GameManager.Level { levelName = "Tomcat", limitScore = 700, maxBodySize = 2.1f },
            new GameManager.Level { levelName = "Lion", limitScore = 1500, maxBodySize = 2.6f },
            new GameManager.Level { levelName = "King", limitScore = 3000, maxBodySize = 3f }
        };

        // leaderBoard is set here, so Fill skips it. The layout loop later moves it under
        // inGameScene through its GameObject.
        gameManager.leaderBoard = Child("leaderBoard", gameManager.transform).transform;

        // Four rows, row1 to row4, each holding highlight, a score Text, and a name Text inside
        // nameHolder.
        for (int i = 0; i < 4; i++)
        {
            Transform row = Child("row" + (i + 1), gameManager.leaderBoard).transform;
            Child("highlight", row);
            Child("score", row, typeof(RectTransform), typeof(Text));
            Child("name", Child("nameHolder", row).transform, typeof(RectTransform), typeof(Text));
        }

        // skinsParent must be set before Skin is called, because Skin makes each skin a child of
        // it.
        gameManager.skinsParent = Child("skinsParent", gameManager.transform).transform;
        // Ten skins: defaultSkin is the only unlocked one. Each locked skin gets one unlock
        // condition, set on the SkinController that Skin returns.
        Skin(gameManager, "defaultSkin", SkinController.SkillType.SPEED, false).isDefaultSkin = true;
        Skin(gameManager, "boxer", SkinController.SkillType.ARMOR, true).killProgressCount = 20;
        Skin(gameManager, "brawler", SkinController.SkillType.DASH, true).oneGameKillCount = 5;
        Skin(gameManager, "champion", SkinController.SkillType.DOUBLE_PUNCH, true).scoreCount = 1500;
        Skin(gameManager, "survivor", SkinController.SkillType.HEALTH, true).surviveTime = 120;
        Skin(gameManager, "comboKing", SkinController.SkillType.RAGE, true).maxComboCount = 5;
        Skin(gameManager, "facebookCat", SkinController.SkillType.SPIN, true).isLikeFacebookSkin = true;
        Skin(gameManager, "twitterCat", SkinController.SkillType.INVISIBLE, true).isFollowTwitterSkin = true;
        Skin(gameManager, "youtubeCat", SkinController.SkillType.MEGA_PUNCH, true).isYoutubeSkin = true;
        Skin(gameManager, "ninja", SkinController.SkillType.DASH, true).adWatchCount = 3;

        gameManager.ultimateText = Child("ultimateText", gameManager.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        // The casts hold because Child made these objects with a RectTransform.
        gameManager.ultimateTextRectTransform = (RectTransform)gameManager.ultimateText.transform;
        gameManager.takeScreenshotButtonComponent = Child("takeScreenshotButton", gameManager.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        gameManager.takeScreenshotButton = (RectTransform)gameManager.takeScreenshotButtonComponent.transform;
        gameManager.takeScreenshotButton.anchoredPosition = new Vector2(235, 0);
        gameManager.screenshotFlashImage = Child("screenshotFlash", gameManager.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        gameManager.screenshotFlash = gameManager.screenshotFlashImage.gameObject;
        gameManager.screenshotFlash.SetActive(false);

        // Fill creates every public reference field that is still null, including canvas, so
        // canvas's size can only be set after this call.
        Fill(gameManager);
        gameManager.canvas.sizeDelta = new Vector2(1920, 1080);

        // Each layout line splits on ':' and spaces into the parent's name first and the
        // children's names after, all of them GameManager field names. For example,
        // "skinAdWaitingPanel: skinAdCooldownText" moves the cooldown text under the waiting
        // panel. SetParent moves whole subtrees, so the nesting comes out the same in whatever
        // order the lines run.
        foreach (string line in layout)
        {
            string[] names = line.Split(new char[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 1; i < names.Length; i++)
                Field(gameManager, names[i]).transform.SetParent(Field(gameManager, names[0]).transform);
        }

        return gameManager;
    }

    // Every reference field that is not set gets a new object named after it, holding the field's type;
    // a GameObject starts inactive, as screens, popups and buttons do. Lists start empty, as Unity deserialises them.
    public static void Fill(Component component)
    {
        // Only public instance fields are looked at. Value-type fields are never null when boxed,
        // so the check below skips them, as it skips any field already set. Fields of other types,
        // such as strings, are left null.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType;

            if (field.GetValue(component) != null)
                continue;

            if (type == typeof(GameObject))
            {
                GameObject gameObject = Child(field.Name, component.transform);
                gameObject.SetActive(false);
                field.SetValue(component, gameObject);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                // A component field gets a child with a RectTransform and that component. Fill
                // then runs on the new component, so its own fields are filled one level deeper.
                GameObject gameObject = Child(field.Name, component.transform, typeof(RectTransform), type);
                Component created = gameObject.GetComponent(type);
                field.SetValue(component, created);
                Fill(created);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                // The new list is empty and has the field's own element type.
                field.SetValue(component, Activator.CreateInstance(type));
            }
        }
    }

    /// <summary>
    /// Makes a named object with the given components and hangs it under parent.
    /// </summary>
    static GameObject Child(string name, Transform parent, params Type[] componentTypes)
    {
        GameObject gameObject = new GameObject(name, componentTypes);
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    /// <summary>
    /// Reads a GameManager field by name and returns its GameObject, whether the field holds the
    /// object itself or a component on it. A name with no public field throws.
    /// </summary>
    static GameObject Field(GameManager gameManager, string fieldName)
    {
        object value = typeof(GameManager).GetField(fieldName).GetValue(gameManager);
        return value as GameObject ?? ((Component)value).gameObject;
    }

    /// <summary>
    /// Fill runs before nameText is used, since nameText is one of the fields Fill creates. The
    /// name shows in upper case, so "comboKing" reads COMBOKING. The skin is returned so the caller
    /// can set its unlock condition.
    /// </summary>
    static SkinController Skin(GameManager gameManager, string skinName, SkinController.SkillType skillType, bool isLocked)
    {
        SkinController skin = Child(skinName, gameManager.skinsParent, typeof(SkinController)).GetComponent<SkinController>();
        skin.skinName = skinName;
        skin.header = skinName;
        skin.skillType = skillType;
        skin.isLocked = isLocked;
        Fill(skin);
        skin.nameText.text = skinName.ToUpper();
        return skin;
    }
}
