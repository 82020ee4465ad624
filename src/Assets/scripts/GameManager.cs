/*
 * Runs one round of the arena game and the menus around it from a single MonoBehaviour singleton.
 * Awake indexes the leaderboard rows and the child skins, syncs their lock state with SaveManager,
 * and queues skins whose unlock goals are already met. Start spawns the AI cats and pieces and
 * restores the last and best stats. Each Update re-sorts scores into the leaderboard, moves the
 * camera and handles the back-press quit. startGame and getDeadSceneCourutine open and close a
 * round and raise OnGameStart and OnGameEnd; rewarded-ad results go to revive or to skin-ad
 * progress depending on whether tempAdSkin is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets._2D;
using System;
using CnControls;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using FyberPlugin;
using Firebase.Analytics;
using Spine.Unity;
using Spine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using DG.Tweening;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Number of AI cats SpawnCats creates; printScores also uses it to bound the random rank shown
	/// while the player's score is still 0.
	/// </summary>
	static int NUMBER_OF_CATS = 25;
    /// <summary>
    /// Pieces placed in one batch at Start, before SpawnPieceTimer begins adding more.
    /// </summary>
    static int NUMBER_OF_SPAWNINGPIECES = 200;

    /// <summary>
    /// Minimum score for the revive offer. It is checked against playerScore at round end and
    /// against tempPlayerScore after the screenshot popup closes.
    /// </summary>
    static int startBiggerTreshold = 700;

    /// <summary>
    /// Mirrors the "GameRated" PlayerPrefs flag. It decides whether the dead screen offers rating
    /// or sharing.
    /// </summary>
    private bool isRated;
    private bool isFirstTutorial;
    /// <summary>
    /// True while the rate popup from this round's end is open. getDeadSceneCourutine then skips
    /// the screenshot and revive routing, and closeRatePopup or rateGame take over.
    /// </summary>
    private bool ratePopUpShowed;
    /// <summary>
    /// Session-level gate for the revive offer after the screenshot popup. It is set at Start and
    /// at each round end, and cleared after the player revives or declines.
    /// </summary>
    private bool isStartBiggerReady;
    /// <summary>
    /// Set by takeScreenshot during a round, so the round end opens the screenshot popup instead of
    /// the dead screen.
    /// </summary>
    private bool screenshotTaken;
    /// <summary>
    /// Ensures the screenshot button slide-in starts once per round; startGame clears it.
    /// </summary>
    private bool screenShotButtonOpened;

    [Header("Armor Variables")] public float armorBodyColliderRadius = 1.33f;
    public Vector2 armorColliderOffsetValues = new Vector2(0f, .17f);

    public float buttonsWebScale = .8f;
    public float gameScreenItemsWebScale = .75f;

    public Vector2 webScale = new Vector2(.8f, .8f);
    public Vector2 helpButtonWebanchoredPos = new Vector2(105, 550);
    public Vector2 blinkButtonWebAnchoredPosition = new Vector3(-50, 50);
    public Vector2 centerAnchorPoint = new Vector2(.5f, .5f);
    public Vector2 skinsScrollViewWebSizeDelta = new Vector2(2198, 898);

    public Vector3 connectionLostPlayerPosition = new Vector3(30, 30, 0);
    public Vector3 playerboardWebAnchoredPosition = new Vector3(50.2f, -162.8f, 0);
    public Vector3 skinsScrollViewWebAnchoredPosition = new Vector3(-20, -100, 0);

    public static event GameActions OnGameStart;
    public static event GameActions OnGameEnd;

    /// <summary>
    /// Colors are built from 0–255 channel values divided by 255, because Unity Color channels
    /// range from 0 to 1.
    /// </summary>
    public Color idleColor = new Color((float)170 / 255, (float)40 / 255, (float)60 / 255);
    public Color rageColor = new Color((float)40 / 255, (float)180 / 255, 0);
    /// <summary>
    /// Text color for leaderboard rows that are not the player.
    /// </summary>
    Color greyColor = new Color((float)118 / 255, (float)118 / 255, (float)118 / 255);

    public List<string> noAdsNames = new List<string>();

    public Vector3 cameraFirstPosition = new Vector3(0, 0, -10);

    /// <summary>
    /// Singleton reference set in Awake; any second GameManager removes its own component.
    /// </summary>
    public static GameManager Instance;

    public float max_x_position;
    public float max_y_position;

    public float min_x_position;
    public float min_y_position;

    public float mapRange;

    public float cameraChangeTargetCooldown;

    public float minBodySize;
    public float maxBodySize;

    public float catMovementSpeed;

    public float catMinHealth;
    public float catMaxHealth;

    public float catStartHealthSlot;

    public float rotationSpeedRatio;

    public float punchAttackTime;
    public float headTurnAngle;
    public float pushEffectConstant;
    public float healthSlotConstant;
    public float catTakeDamageSlot;

    public float ultimateRange;
    public float ultimateAnimTime;
    public float ultimateLatency;
    public float ultimatePushEffectConstant;

    public float ultimateArmorTime;

    public float healthRegenIdlePointPerSecond;
    public float healthRegenRunPointPerSecond;

    public float punchAttackPreparationTime;
    public float punchBreakTime;

    public float changeColorTime;

    public float ultimateSpeedFactor;
    public float ultimateSpeedTime;

    public float initialComboTimer;
    public float comboTextFadeInTime;
    public float minComboHeight;
    public float maxComboHeight;
    public float comboTextShakeTime;

    public float spinSpeed;

    /// <summary>
    /// PlayerPrefs key whose stored int is 0 until the skins scene is first opened, which keeps the
    /// "new" badge on the skins button. It is also part of the key that triggers the first-visit
    /// slider tween.
    /// </summary>
    private string skinsNewIconPrefId = "build4";

    [Space(5)]
    [Header("Piece Count For Ultimate")]
    public int pieceCountForHealthUltimate;

    public int pieceCountForSpeedUltimate;
    public int pieceCountForDashUltimate;
    public int pieceCountForRageUltimate;
    public int pieceCountForSpinUltimate;
    public int pieceCountForDoublePunchUltimate;
    public int pieceCountForArmorUltimate;
    public int pieceCountForBigPunchUltimate;
    public int pieceCountForInvisibleUltimate;

    [Header("Levels Properties")]
    public List<Level> levels;

    [Header("Dash Variables")]
    public Vector3 dashRightHandStartPosition;

    public Vector3 dashLeftHandStartPosition;
    public Vector3 dashHeadStartRotation;
    public Vector3 dashRightHandPreAttackPosition;
    public Vector3 dashRightHandLastPosition;
    public float dashDistance;
    public float dashStartTime;
    public float dashPreAttackTime;
    public float dashAttackFirstPhaseTime;
    public float dashAttackSecondPhaseTime;
    public float dashFinishTime;
    public float dashCameraDamping;
    public float dashCameraDampingReverseTime;
    public float dashRightHandColliderRadius;
    public Vector2 dashRightHandColliderOffset;

    [Range(.1f, 1f)]
    public float dashAttackSecondPhaseEndFactor;

    [Header("Double Punch Variables")]
    public Vector3 doublePunchRightHandStartPosition;

    public Vector3 doublePunchLeftHandStartPosition;
    public Vector3 doublePunchRightHandLastPosition;
    public Vector3 doublePunchLeftHandLastPosition;
    public float rageDuration;
    public float spinDuration;
    public float doublePunchStartTime;
    public float doublePunchAttackTime;
    public float doublePunchFinishTime;
    public float doublePunchColliderRadius;
    public Vector2 doublePunchColliderOffset;

    [Range(0f, 1f)]
    public float doublePunchAttackSpeedStartFactor;

    [Header("Big Punch Variables")]
    public Vector3 bigPunchLeftStartPosition;

    public Vector3 bigPunchRightStartPosition;
    public Vector3 bigPunchLeftEndPosition;
    public Vector3 bigPunchRightEndPosition;
    public float bigPunchScaleConstant;
    public float bigPunchAnimTime;

    [Header("Invisibility Variables")]
    public float invisibleAnimTime;

    [Space(5)]
    public GameObject deadScene;

    public GameObject mainScene;
    public GameObject inGameScene;
    public GameObject tutorialScene;
    public GameObject settingsScene;
    public GameObject getPreviousLevelPopup;
    public GameObject screenShotPopUp;
    public GameObject skinUnlockedScreen;
    public GameObject skinsScene;
    public GameObject ratePopUp;
    public GameObject defaultPlayButton;
    public GameObject rateButton;
    public GameObject shareGameButton;
    public GameObject facebookLikeButton;
    public GameObject twitterLikeButton;
    public GameObject youtubeButton;
    public GameObject socialLeaderboardButton;
    public GameObject settingsButton;
    public GameObject gameAnalyticsObject;
    public GameObject crossPromotionPanel;
    public GameObject skinsNextButton;
    public GameObject skinsPrevButton;
    public GameObject connectionLostPanel;
    public GameObject watchSkinAdPanel;
    public GameObject skinAdWaitingPanel;
    public GameObject skinAdReadyPanel;
    public GameObject skinsExitButton;
    public GameObject hitEffectContainer;
    public GameObject screenshotFlash;
    public GameObject skillTutorialPopup;
    public GameObject playWithRandomSkin;
    public GameObject backgroundSpriteAndroid;
    public GameObject backgroundSpriteIOS;
    public GameObject borderSpriteAndroid;
    public GameObject borderSpriteIOS;

    public GameObject skinsButtonNewIcon;

    public Transform leaderBoard;
    public Transform skinsParent;

    public RectTransform takeScreenshotButton;
    public RectTransform skinsSlider;
    public RectTransform playerHeartIcon;
    public RectTransform levelBarHeart;
    public RectTransform ultimateButton;
    public RectTransform playerboard;
    public RectTransform canvas;
    public RectTransform tempScreenshotParent;
    public RectTransform ultimateTextRectTransform;

    public InputField mainSceneInputField;
    public InputField deadSceneInputField;

    public float playerDieTime;
    public float playerBodySize;
    public float playerMaxHealth;

    public int playerScore;
    public int playerKillCount;
    public int playerMaxCombo;
    public int playerCurrentLevel;

    public Cat player;
    public PlayerController playerController;

    public Text lastKillText;
    public Text lastPlayerScoreText;
    public Text lastSurviveTimeText;
    public Text lastMaxComboText;

    public Text bestKillText;
    public Text bestPlayerScoreText;
    public Text bestSurviveTimeText;
    public Text bestMaxComboText;

    public Text reviveScoreText;
    public Text reviveKillText;

    public Text playerboardKillText;
    public Text playerboardTimeText;
    public Text playerboardComboText;

    public Text skinAdCooldownText;
    public Text skinAdCharacterName;
    public Text skinAdWatchProgressText;
    public Text skinAdWaitDescriptionText;
    public Text skinAdWatchCountText;
    public Text unlockedSkinNameText;

    public Text skillTutorialTitleText;
    public Text ultimateText;

    public InputField playerNameInput;
    public InputField currentPlayerNameInput;

    public List<string> pNames;

    public List<SkinController> skinsList;
    public List<SkinController> adSkinsList;

    public List<Color> colorList;

    public EventSystem eventSystem;

    public SimpleJoystick joyStick;

    public RawImage screenshotImage;
    public RawImage screenshotTempImage;

    public SkeletonGraphic skinButtonAnimation;
    public SkeletonGraphic unlockedSkinAnimation;
    public SkeletonGraphic unlockedSkinBackgroundAnimation;
    public SkeletonGraphic skinAdPanelCharacterAnimation;

    public Tutorial tutorialMobileAttack;
    public Tutorial tutorialMobileUltimate;

    public Image unlockedSkinBackgroundImage;
    public Image unlockedSkinCircleBackgroundFront;
    public Image unlockedSkinCircleBackgroundBack;
    public Image unlockedSkinSkillBackgroundBack;
    public Image unlockedSkinSkillBackgroundFront;
    public Image unlockedSkinSkillIcon;
    public Image skinAdCharacterBackground;
    public Image skinAdCircleBackgroundFront;
    public Image skinAdCircleBackgroundBack;
    public Image screenshotFlashImage;

    public Button attackButton;
    public Button takeScreenshotButtonComponent;

    public Vector3 startRotation;
    public Vector3 punchLeftEndLocalPosition;
    public Vector3 punchRightEndLocalPosition;
    public Vector3 leftHandPulloutLocalPosition;
    public Vector3 rightHandPulloutLocalPosition;
    public Vector3 leftHandStartAttackPosition;
    public Vector3 rightHandStartAttackPosition;

    public float matchResultsWebOffsetY;
    public float matchResultsWebOffsetX;

    public HorizontalScrollSnap skinsHorizontalScrollSnap;
    public RectTransform matchResults;
    public RectTransform tutorialButton;
    public RectTransform skinButtonPanel;
    public RectTransform middlePart;
    public RectTransform playButton;
    public RectTransform playRandomButton;

    public Animator skillTutorialPopupAnimator;

    public List<Cat> cats;

    /// <summary>
    /// Seconds until the spectator camera picks a new cat; only used while the player object is
    /// inactive.
    /// </summary>
    float cameraChangeTargetTimer;

    /// <summary>
    /// The temp fields below snapshot a finished round's results so a revive can restore them.
    /// CloseRevive and revive reset them afterward.
    /// </summary>
    float tempPlayerBodySize;
    float tempPlayerMaxHealth;

    /// <summary>
    /// Indexes into skinsList of skins whose unlock goal is met but whose unlock screen has not
    /// been shown yet. Entries are removed from the front one at a time.
    /// </summary>
    List<int> unlockedSkinList;

    /// <summary>
    /// 1-based position of the player in the sorted scores, or a random placeholder while the
    /// player's score is 0.
    /// </summary>
    int playerRank;
    int tempPlayerDieTime;
    int tempPlayerScore;
    int tempPlayerKill;
    int tempPlayerMaxCombo;
    int tempPlayerCurrentLevel;

    /// <summary>
    /// Text components of each leaderboard row, cached in Awake in the same order as leaderBoard's
    /// children.
    /// </summary>
    Text[] leaderboardNames;
    Text[] leaderboardScores;
    Cat cameraRandomTarget;
    SaveState.SkinStatus tempSkinStatus;

    ScrollRect skinsScrollView;
    RectTransform skinsScrollViewRectTransform;

    /// <summary>
    /// Name and color snapshot of one skin, filled in Awake for each child of skinsParent and
    /// searched by name in GetSkin.
    /// </summary>
    [Serializable]
    public class SkinRefList
    {
        public string skinName;
        public Color skinColor;
        public Color punchColor;

        public string SkinName
        {
            get
            {
                return skinName;
            }

            set
            {
                skinName = value;
            }
        }
    }

    public List<SkinRefList> skinRefList;

    SkinRefList tempSkinRef;
    SkinController tempSkin;
    SkinController lastUnlockedSkin;

    private Follow2DCamera follow2DCamera;

    Slot bandanaSide;
    Slot bandanaTop;
    Slot tail;

    Slot handLeftTop;
    Slot handLeftFront;

    Slot handRightTop;
    Slot handRightFront;

    /// <summary>
    /// Working values for the 24-hour cooldown of ad-unlockable skins. The start time is kept in
    /// PlayerPrefs as DateTime.ToBinary text.
    /// </summary>
    System.DateTime skinAdDateValue;
    System.DateTime skinAdCheckDateValue;
    System.DateTime tempAdDateTime;
    System.DateTime tempAdCheckDateTime;

    TimeSpan skinAdTimeDifference;
    TimeSpan skinAdCheckTimeDifference;

    long tempSkinAdTimeLong;
    long tempSkinAdCheckTimeLong;

    SkinController tempAdSkin;

    /// <summary>
    /// Handle to the last started tween sequence.
    /// </summary>
    Sequence gainHealthSequence;
    Sequence ultimateTextSequence;

    // Close App Variables
    public string closeToastText;

    /// <summary>
    /// Seconds after a first back press during which a second press quits the app.
    /// </summary>
    public float backButtonCooldown;
    float backButtonTimer;
    bool backButtonPressed;

    /// <summary>
    /// Android Java bridge objects used by ShowToast.
    /// </summary>
    AndroidJavaObject currentActivity;
    AndroidJavaObject context;
    AndroidJavaObject javaString;
    AndroidJavaObject toast;
    AndroidJavaClass UnityPlayer;
    AndroidJavaClass Toast;

    Color whiteTransparent = new Color(1, 1, 1, 0);

    Vector3 spawnPosition;
    Vector3 tempCursorPosition;

    bool adFree;

    Color tempFlashColor;
    /// <summary>
    /// Flash alpha change per second: rising at 4/s to 0.45 takes about 0.11 s, and falling at a
    /// quarter of that speed takes about 0.45 s.
    /// </summary>
    float flashSpeed = 4;
    bool isFlashIncreasing;
    bool isFlashing;

    Vector3 tempScale = Vector3.one;
    Vector3 tempPos;

    /// <summary>
    /// Scratch state reused by printScores each frame so the sort allocates no new lists.
    /// </summary>
    int max;
    int maxIndex;
    int tempScore;
    int playerCount;
    int tempId;

    string tempName;
    /// <summary>
    /// Lets printScores pick the random placeholder rank only once per round; startGame clears it.
    /// </summary>
    bool firstRankFlag;

    /// <summary>
    /// Step delay for the screenshot button slide, cached so the coroutine does not allocate one
    /// per step.
    /// </summary>
    WaitForSeconds wfs = new WaitForSeconds(.01f);

    List<int> scores = new List<int>();
    List<int> ids = new List<int>();
    List<string> names = new List<string>();

    /// <summary>
    /// Builds the lookup lists that the rest of the class indexes into. These are the leaderboard
    /// texts, skinsList, adSkinsList and skinRefList, plus the initial unlockedSkinList.
    /// </summary>
    void Awake()
    {
        // Game instance is a singleton so we can access it from any other script
        if (Instance == null) Instance = this;
        else Destroy(this);

        // Unity ignores targetFrameRate while vSyncCount is nonzero, so vsync is switched off
        // first to fix the game at 60 fps.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
        // The follow camera component sits on the parent of the player's game camera.
        follow2DCamera = playerController.gameCamera.transform.parent.GetComponent<Follow2DCamera>();

        leaderboardNames = new Text[leaderBoard.childCount];
        leaderboardScores = new Text[leaderBoard.childCount];

        // In each leaderboard row, child 1 holds the score text and child 2's first child holds
        // the name text. Child 0 is the highlight that printScores toggles for the player's row.
        for (int i = 0; i < leaderboardNames.Length; i++)
        {
            leaderboardNames[i] = leaderBoard.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>();
            leaderboardScores[i] = leaderBoard.GetChild(i).GetChild(1).GetComponent<Text>();
        }

        skinsList = new List<SkinController>();
        adSkinsList = new List<SkinController>();

        // The order of skinsParent's children becomes the index order of skinsList, which
        // unlockedSkinList relies on.
        for (int i = 0; i < skinsParent.childCount; i++)
        {
            tempSkin = skinsParent.GetChild(i).GetComponent<SkinController>();
            skinsList.Add(tempSkin);
            tempSkinRef = new SkinRefList();

            tempSkinRef.skinName = tempSkin.skinName;
            tempSkinRef.skinColor = tempSkin.skinColor;
            tempSkinRef.punchColor = tempSkin.punchColor;

            skinRefList.Add(tempSkinRef);

            // A skin with no saved status is registered as new and keeps the isLocked value set in
            // the Inspector; otherwise the saved lock state wins.
            tempSkinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinsList[i].skinName);

            if (tempSkinStatus == null)
            {
                SaveManager.Instance.AddSkinStatus(skinsList[i].skinName);
            }
            else
            {
                skinsList[i].isLocked = tempSkinStatus.isLocked;
            }

            // A positive adWatchCount marks the skin as unlockable by watching rewarded ads.
            if (skinsList[i].adWatchCount > 0)
                adSkinsList.Add(skinsList[i]);
        }

        // With no equipped skin saved, the first skin flagged isDefaultSkin becomes the equipped
        // one.
        if (SaveManager.Instance.state.equippedSkinName == null)
        {
            SaveManager.Instance.SetEquippedSkinName(skinsList.Find(x => x.isDefaultSkin == true).skinName);
        }

        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].skinName == SaveManager.Instance.state.equippedSkinName)
            {
                skinsList[i].equipSkin();
            }
        }

        unlockedSkinList = new List<int>();

        // Only the first nonzero goal in this else-if chain counts. For example, a skin with
        // killProgressCount 100 and scoreCount 500 is judged on total kills alone. Kill goals use
        // >=, but survive time and combo need a strictly greater best, so a best of 60 s does not
        // meet a 60 s goal.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked == true)
            {
                if (skinsList[i].killProgressCount > 0)
                {
                    if (SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].oneGameKillCount > 0)
                {
                    if (SaveManager.Instance.state.bestKill >= skinsList[i].oneGameKillCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    if (SaveManager.Instance.state.bestScore >= skinsList[i].scoreCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if (SaveManager.Instance.state.bestSurviveTime > skinsList[i].surviveTime)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].maxComboCount > 0)
                {
                    if (SaveManager.Instance.state.bestMaxCombo > skinsList[i].maxComboCount)
                        unlockedSkinList.Add(i);
                }
            }
        }

        // GetInt returns 0 when the key is missing, so a fresh install shows the badge.
        if (PlayerPrefs.GetInt(skinsNewIconPrefId) == 0)
        {
            skinsButtonNewIcon.SetActive(true);
        }
        else
        {
            skinsButtonNewIcon.SetActive(false);
        }

        // The Android background and border are enabled and the iOS ones disabled, whatever the
        // platform.
        backgroundSpriteAndroid.SetActive(true);
        borderSpriteAndroid.SetActive(true);

        backgroundSpriteIOS.SetActive(false);
        borderSpriteIOS.SetActive(false);
    }

    void Start()
    {
        // Splits the nickname resource on both CR and LF and drops empty entries, so CRLF line
        // endings yield no blank names.
        UnityEngine.TextAsset nickNamesAsset = Resources.Load("nickNames") as UnityEngine.TextAsset;

        String[] nickNames = nickNamesAsset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < nickNames.Length; i++)
        {
            pNames.Add(nickNames[i]);
        }

        // Must run after pNames is filled, because each spawned cat draws and removes a name from
        // it.
        SpawnCats();

        // Places an initial batch of pieces at once, then keeps topping up every 0.1 s.
        SpawnPieces(NUMBER_OF_SPAWNINGPIECES);
        StartCoroutine(SpawnPieceTimer(.1f));

        AIManager.Instance.cats.Add(player);
        PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount") + 1);

        isRated = PlayerPrefs.GetInt("GameRated", 0) == 0 ? false : true;

        // socialButtonNextId selects the one social button shown: 0 shows the like button, 1 shows
        // the follow button, and any other value shows the subscribe button.
        if (SaveManager.Instance.state.socialButtonNextId == 0)
        {
            facebookLikeButton.SetActive(true);
            twitterLikeButton.SetActive(false);
            youtubeButton.SetActive(false);
        }
        else if (SaveManager.Instance.state.socialButtonNextId == 1)
        {
            facebookLikeButton.SetActive(false);
            twitterLikeButton.SetActive(true);
            youtubeButton.SetActive(false);
        }
        else
        {
            facebookLikeButton.SetActive(false);
            twitterLikeButton.SetActive(false);
            youtubeButton.SetActive(true);
        }

        isStartBiggerReady = true;

        // Restores the previous session's last and best stats onto the result texts before any
        // round is played.
        lastKillText.text = "" + SaveManager.Instance.state.lastKill;
        lastPlayerScoreText.text = "" + SaveManager.Instance.state.lastScore;
        lastSurviveTimeText.text = "" + SaveManager.Instance.state.lastSurviveTime + "s";
        lastMaxComboText.text = "x" + SaveManager.Instance.state.lastMaxCombo;

        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";
        bestMaxComboText.text = "x" + SaveManager.Instance.state.bestMaxCombo;

        // On the very first play the main menu appears. Afterwards the dead screen serves as the
        // home screen and shows the first queued skin unlock.
        if (SaveManager.Instance.state.isFirstPlay)
        {
            mainScene.SetActive(true);
            deadScene.SetActive(false);
            inGameScene.SetActive(false);
        }
        else
        {
            deadScene.SetActive(true);
            mainScene.SetActive(false);
            inGameScene.SetActive(false);
            defaultPlayButton.gameObject.SetActive(true);

            if (unlockedSkinList.Count > 0)
            {
                // Only the head of the queue is shown here; closeSkinUnlockedScreen shows the rest
                // one by one.
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        }

        cameraChangeTargetTimer = 0;

        if (!SaveManager.Instance.state.isFirstPlay)
        {
            StartCoroutine(SetSkinButtonAnimation());
        }

        // Starting the timer at the cooldown means no back press is pending.
        backButtonTimer = backButtonCooldown;
    }

    /// <summary>
    /// Spine creates the skeleton asynchronously, so this waits for it before looking up slots. The
    /// equipped skin is then applied to the skins button. For "defaultSkin", the seven bandana,
    /// tail and hand slots are tinted with colorList[defaultSkinColorId].
    /// </summary>
    IEnumerator SetSkinButtonAnimation()
    {
        yield return new WaitWhile(() => skinButtonAnimation.Skeleton == null);

        bandanaSide = skinButtonAnimation.Skeleton.FindSlot("default_bandana_side");
        bandanaTop = skinButtonAnimation.Skeleton.FindSlot("default_bandana_top");
        tail = skinButtonAnimation.Skeleton.FindSlot("default_tail");

        handLeftTop = skinButtonAnimation.Skeleton.FindSlot("hand_top2");
        handLeftFront = skinButtonAnimation.Skeleton.FindSlot("hand_front2");

        handRightTop = skinButtonAnimation.Skeleton.FindSlot("hand_top");
        handRightFront = skinButtonAnimation.Skeleton.FindSlot("hand");

        skinButtonAnimation.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
        skinButtonAnimation.Skeleton.SetToSetupPose();

        if (SaveManager.Instance.state.equippedSkinName == "defaultSkin")
        {
            bandanaSide.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            bandanaTop.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            tail.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);

            handLeftTop.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            handLeftFront.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);

            handRightTop.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            handRightFront.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
        }
    }

    /// <summary>
    /// Per-frame driver for the leaderboard, spectator camera, ad cooldown label, screenshot flash,
    /// zoom and back-button handling.
    /// </summary>
    void Update()
    {
        // The leaderboard is re-sorted and redrawn every frame.
        printScores();

        // Slides the screenshot button in once the living player has survived more than 3 s.
        if (!player.isDead && playerDieTime > 3 && !screenShotButtonOpened)
        {
            screenShotButtonOpened = true;
            StartCoroutine(takeScreenshotButtonMover(true));
        }

        if (cats.Count > 0)
        {
            // When the player object is inactive between rounds, the camera spectates a random
            // cat. It switches every cameraChangeTargetCooldown seconds, or on the next frame if
            // the current target dies.
            if (!player.gameObject.activeSelf)
            {
                cameraChangeTargetTimer -= Time.deltaTime;

                if (cameraChangeTargetTimer <= 0)
                {
                    cameraChangeTargetTimer = cameraChangeTargetCooldown;

                    cameraRandomTarget = cats[UnityEngine.Random.Range(0, cats.Count - 1)];

                    while (cameraRandomTarget == player.transform)
                    {
                        cameraRandomTarget = cats[UnityEngine.Random.Range(0, cats.Count - 1)];
                    }

                    follow2DCamera.target = cameraRandomTarget.transform;
                }

                // Setting the timer to 0 forces a new pick on the next frame.
                if (cameraRandomTarget.isDead)
                {
                    cameraChangeTargetTimer = 0;
                }
            }
            else
            {
                // While playing, the camera follows the player.
                follow2DCamera.target = player.transform;
            }
        }

        if (!player.isDead && playerDieTime > 3 && !screenShotButtonOpened)
        {
            screenShotButtonOpened = true;
            StartCoroutine(takeScreenshotButtonMover(true));
        }

        #region Skin Ad Cooldown Timer
        // Counts down 24 hours from the stored ad time while the cooldown label is visible. The
        // remaining TimeSpan is shown by formatting it as a DateTime, so 3 h 5 min left reads
        // "03:05:00". When the time has passed, GetSkinAdPanel redraws the panel in its ready
        // state.
        if (skinAdCooldownText != null && skinAdCooldownText.gameObject.activeInHierarchy)
        {
            if (System.DateTime.Compare(tempAdDateTime.AddDays(1), System.DateTime.Now) > 0)
            {
                skinAdTimeDifference = tempAdDateTime.AddDays(1) - System.DateTime.Now;
                skinAdCooldownText.text = new System.DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
            }
            else
            {
                GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
            }
        }
        #endregion

        #region Screanshot Flash
        // The flash is animated by the frame loop rather than a tween; ScreenshotFlash clears
        // isFlashing when done.
        if (isFlashing)
        {
            ScreenshotFlash();
        }
        #endregion

        // Maps bodySize linearly from [minBodySize, maxBodySize] onto [initialZoomFactor,
        // minZoomValue] and eases 20% toward it each frame. For example, with sizes 1 to 3, zoom
        // 10 to 14 and bodySize 2, the target is 10 + 4/2·1 = 12. A bodySize of 0 skips zooming.
        if (player.bodySize != 0)
        {
            playerController.gameCamera.orthographicSize = Mathf.Lerp(playerController.gameCamera.orthographicSize,
                playerController.initialZoomFactor + (playerController.minZoomValue - playerController.initialZoomFactor) / (maxBodySize - minBodySize) * (player.bodySize - minBodySize),
            0.2f);
        }

        // Escape is the Android back key. The first press shows a toast and arms the timer, and a
        // second press before backButtonCooldown elapses quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonPressed)
            {
                Application.Quit();
            }
            else
            {
                backButtonPressed = true;
                backButtonTimer = 0;
                ShowToast(closeToastText);
            }
        }

        // The timer counts up from 0 after a press. When it reaches the cooldown it stops there
        // and disarms the press: with a 2 s cooldown, a press at 1.5 s quits, but a press at 2.5 s
        // shows the toast again.
        if (backButtonTimer < backButtonCooldown)
        {
            backButtonTimer += Time.deltaTime;

            if (backButtonTimer >= backButtonCooldown)
            {
                backButtonTimer = backButtonCooldown;
                backButtonPressed = false;
            }
        }
    }

    /// <summary>
    /// Pulls NUMBER_OF_CATS cats from the pool, each at a random point 10 units inside the map
    /// bounds. Each gets a unique random nickname and a catId from 1 upward. The list is then
    /// handed to AIManager.
    /// </summary>
    private void SpawnCats()
    {
        for (int i = 0; i < NUMBER_OF_CATS; i++)
        {
            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 10f, max_x_position - 10f), UnityEngine.Random.Range(min_y_position + 10f, max_y_position - 10f), 0);
            cats.Add(PoolManager.Instance.Spawn("Cat", spawnPosition, Quaternion.identity).GetComponent<Cat>());
            // The chosen name is removed from pNames at the end of the iteration, so two cats
            // share a name only if the resource file lists it twice.
            cats[i].SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);
            cats[i].catId = i + 1;

            tempCursorPosition = cats[i].firstRankCursor.transform.localPosition;

            // Places the first-rank marker left of the name label's center. It sums the font
            // advance of the name's first half at 0.02 units per advance unit, then adds 0.4. For
            // "Tommy", the first 2 chars with advances 10 and 8 give width 0.36 and x = −0.76.
            // Characters missing from the font add nothing.
            var width = 0f;
            char c;
            string tempName = cats[i].catName.Substring(0, cats[i].catName.Length / 2);
            for (var j = 0; j < tempName.Length; j++)
            {
                c = tempName[j];
                CharacterInfo ch;
                if (cats[i].playerName.font.GetCharacterInfo(c, out ch, cats[i].playerName.fontSize, cats[i].playerName.fontStyle))
                {
                    width += ch.advance * 0.02f;
                }
            }

            tempCursorPosition.x = -width - 0.4f;
            cats[i].firstRankCursor.transform.localPosition = tempCursorPosition;

            pNames.Remove(cats[i].catName);
        }

        AIManager.Instance.cats = cats;
    }

    /// <summary>
    /// Scatters spawnCount pooled pieces uniformly, 7 units inside the map bounds.
    /// </summary>
    private void SpawnPieces(int spawnCount)
    {
        for (int i = 0; i < spawnCount; i++)
        {
            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 7f, max_x_position - 7f), UnityEngine.Random.Range(min_y_position + 7f, max_y_position - 7f), 0);
            PoolManager.Instance.Spawn("Piece", spawnPosition, Quaternion.identity);
        }
    }

    /// <summary>
    /// Runs for the object's lifetime. Every tick it requests one piece and, if the pool returned
    /// one, a second, so up to two pieces per 0.1 s.
    /// </summary>
    IEnumerator SpawnPieceTimer(float time)
    {
        WaitForSeconds waitTime = new WaitForSeconds(time);

        while (true)
        {
            if (PoolManager.Instance.Spawn("Piece")) PoolManager.Instance.Spawn("Piece");

            yield return waitTime;
        }
    }

    /// <summary>
    /// Integer Random.Range excludes its max, so every index of colorList can be picked.
    /// </summary>
    public Color getRandomColor()
    {
        return colorList[UnityEngine.Random.Range(0, colorList.Count)];
    }

    /// <summary>
    /// The flag on the player is set before the round starts so the player's setup can read it.
    /// </summary>
    public void PlayWithRandomSkin()
    {
        player.playWithRandomSkin = true;
        ClickedPlayButton("GameManager");
    }

    public void ClickedPlayButton(string from)
    {
        startGame();
    }

    /// <summary>
    /// Ignored while a round is running.
    /// </summary>
    public void startGame()
    {
        if (!player.gameObject.activeSelf)
        {
            startGame(false);
        }
    }

    /// <summary>
    /// Prepares and starts a round. returnFromRevive keeps the ultimate count, combo record and
    /// name. Stats are still zeroed here, and revive() restores them only after this returns, so
    /// that order must stay.
    /// </summary>
    public void startGame(bool returnFromRevive)
    {
        if (player.gameObject.activeSelf)
            return;

        screenShotButtonOpened = false;

        // Play analytics fall back to the first skin's header when nothing is equipped.
        if (!returnFromRevive)
        {
            player.ultimateClickCount = 0;
            playerController.maxComboCount = 0;

            AnalyticManager.SendEvent("UI_Button_MainMenu_Play");
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play", "");

            if (player.equippedSkin == null)
            {
                AnalyticManager.SendEvent("UI_Button_MainMenu_Play_" + skinsList[0].header);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play", skinsList[0].header);
            }
            else
            {
                AnalyticManager.SendEvent("UI_Button_MainMenu_Play_" + player.equippedSkin.header);
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "Play", player.equippedSkin.header);
            }
        }

        // Until "TutorialSeen" is set, the tutorial opens instead. CloseTutorial sets the flag and
        // calls startGame again. In this case the player stays inactive, but the menus are still
        // hidden and OnGameStart still fires below.
        if (PlayerPrefs.GetInt("TutorialSeen") == 0)
        {
            getTutorialScene(true);
        }
        else
        {
            if (!returnFromRevive)
            {
                player.isReviving = false;

                // The name comes from whichever input field is on the visible screen; an empty
                // field gives a fixed default name.
                if (deadScene.activeSelf)
                {
                    if (deadSceneInputField.text == string.Empty)
                        player.SetName("facepunch.io");
                    else
                        player.SetName(deadSceneInputField.text);
                }
                else
                {
                    if (mainSceneInputField.text == string.Empty)
                        player.SetName("facepunch.io");
                    else
                        player.SetName(mainSceneInputField.text);
                }

                PlayerPrefs.SetString("PlayerName", player.name);
            }
            else
            {
                player.isReviving = true;
            }

            playerKillCount = 0;
            playerDieTime = 0f;
            playerScore = 0;
            playerMaxCombo = 0;
            playerCurrentLevel = 1;

            ultimateText.gameObject.SetActive(false);

            inGameScene.SetActive(true);
            // Zeroes the joystick axes and base so a touch from the menu does not move the player
            // on the first frame.
            joyStick.VerticalAxis.Value = 0;
            joyStick.HorizintalAxis.Value = 0;

            joyStick.resetBase();

            firstRankFlag = false;

            player.gameObject.SetActive(true);
            // A lower drag threshold in play; the skins scene raises it to 50 for swiping.
            eventSystem.pixelDragThreshold = 15;
        }

        mainScene.SetActive(false);
        deadScene.SetActive(false);
        screenshotTaken = false;
        // Marks the screenshot capturer as idle so SkinUnlockScreenSaver waits only for a capture
        // started after this point.
        CaptureScreenshot.instance.isDone = true;

        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    /// <summary>
    /// Runs 0.5 s after the player dies. It shows or hides the rating and share buttons, saves last
    /// and best stats and sends analytics. It queues newly met skin goals and routes to the rate
    /// popup, screenshot popup, revive offer or dead screen. It deactivates the player and raises
    /// OnGameEnd last.
    /// </summary>
    public IEnumerator getDeadSceneCourutine()
    {
        yield return new WaitForSeconds(.5f);

        StartCoroutine(takeScreenshotButtonMover(false));

        // Rating prompts start from the third session. An unrated player sees the popup once,
        // after a round longer than 20 s scoring over 300. Later rounds show the rate button if
        // the popup was seen, and rated players get the share button instead.
        if (DalraVo.Utils.instance.SessionCount >= 3)
        {
            if (!isRated)
            {
                if (playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    ratePopUpShowed = true;
                    ratePopUp.SetActive(true);
                    inGameScene.SetActive(false);

                    deadScene.SetActive(false);
                    rateButton.SetActive(false);
                    shareGameButton.SetActive(false);

                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }
                else
                {
                    ratePopUp.SetActive(false);

                    if (PlayerPrefs.GetInt("RatePopUpShowed") == 1)
                        rateButton.SetActive(true);
                    else
                        rateButton.SetActive(false);

                    shareGameButton.SetActive(false);
                }
            }
            else
            {
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(true);
            }
        }

        // Refills the name field from the saved name so the next round starts with it.
        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");

        lastKillText.text = "" + playerKillCount;
        lastPlayerScoreText.text = "" + playerScore;
        lastSurviveTimeText.text = "" + (int)playerDieTime + "s";
        lastMaxComboText.text = "x" + playerMaxCombo;

        SaveManager.Instance.SetLastKill(playerKillCount);
        SaveManager.Instance.SetLastScore(playerScore);
        SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);
        SaveManager.Instance.SetLastMaxCombo(playerMaxCombo);

        // Each best is replaced only when beaten strictly. The new value is also sent to analytics
        // and to the social leaderboard.
        if (playerKillCount > SaveManager.Instance.state.bestKill)
        {
            SaveManager.Instance.SetBestKill(playerKillCount);

            AnalyticManager.SendEvent("GD_Player_Best_Kills", playerKillCount);
            AnalyticManager.LogGD_PlayerEvent("Best", "Kills", "", playerKillCount);
            AnalyticManager.SetGameAnalyticCustomDimension01(playerKillCount);

            SocialPlatformsManager.instance.SendKillCount(playerKillCount);
        }

        if (playerScore > SaveManager.Instance.state.bestScore)
        {
            SaveManager.Instance.SetBestScore(playerScore);

            AnalyticManager.SendEvent("GD_Player_Best_Score", playerScore);
            AnalyticManager.LogGD_PlayerEvent("Best", "Score", "", playerScore);
            AnalyticManager.SetGameAnalyticCustomDimension02(playerScore);

            SocialPlatformsManager.instance.SendHighscore(playerScore);
        }

        if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
        {
            SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);

            AnalyticManager.SendEvent("GD_Player_Best_SurvivalTime", (int)playerDieTime);
            AnalyticManager.LogGD_PlayerEvent("Best", "SurvivalTime", "", (int)playerDieTime);
            AnalyticManager.SetGameAnalyticCustomDimension03((int)playerDieTime);

            SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime);
        }

        if (playerMaxCombo > SaveManager.Instance.state.bestMaxCombo)
        {
            SaveManager.Instance.SetBestMaxCombo(playerMaxCombo);

            AnalyticManager.SendEvent("GD_Player_Best_MaxCombo", playerMaxCombo);
            AnalyticManager.LogGD_PlayerEvent("Best", "MaxCombo", "", playerMaxCombo);

            SocialPlatformsManager.instance.SendMaxCombo(playerMaxCombo);
        }

        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";
        bestMaxComboText.text = "x" + SaveManager.Instance.state.bestMaxCombo;

        // Round results go to analytics twice: once overall and once suffixed with the equipped
        // skin's header.
        AnalyticManager.SendEvent("GD_Player_GameResult_Kills", playerKillCount);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Kills", "", playerKillCount);

        AnalyticManager.SendEvent("GD_Player_GameResult_Level", playerCurrentLevel);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Level", "", playerCurrentLevel);

        AnalyticManager.SendEvent("GD_Player_GameResult_Score", playerScore);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Score", "", playerScore);

        AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTime", (int)playerDieTime);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTime", "", (int)playerDieTime);

        // Survival time is also split by whether this round began from a revive.
        if (!playerController.isStartingFromRevive)
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTimeNoRevived", (int)playerDieTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTimeNoRevived", "", (int)playerDieTime);
        }
        else
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTimeRevived", (int)playerDieTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTimeRevived", "", (int)playerDieTime);
        }

        AnalyticManager.SendEvent("GD_Player_GameResult_MaxCombo", playerMaxCombo);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "MaxCombo", "", playerMaxCombo);

        AnalyticManager.SendEvent("GD_Player_GameResult_Kills_" + player.equippedSkin.header, playerKillCount);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Kills", player.equippedSkin.header, playerKillCount);

        AnalyticManager.SendEvent("GD_Player_GameResult_Level_" + player.equippedSkin.header, playerCurrentLevel);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Level", player.equippedSkin.header, playerCurrentLevel);

        AnalyticManager.SendEvent("GD_Player_GameResult_Score_" + player.equippedSkin.header, playerScore);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "Score", player.equippedSkin.header, playerScore);

        AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTime_" + player.equippedSkin.header, (int)playerDieTime);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTime", player.equippedSkin.header, (int)playerDieTime);

        if (!playerController.isStartingFromRevive)
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTimeNoRevived_" + player.equippedSkin.header, (int)playerDieTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTimeNoRevived", player.equippedSkin.header, (int)playerDieTime);
        }
        else
        {
            AnalyticManager.SendEvent("GD_Player_GameResult_SurvivalTimeRevived_" + player.equippedSkin.header, (int)playerDieTime);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "SurvivalTimeRevived", player.equippedSkin.header, (int)playerDieTime);
        }

        AnalyticManager.SendEvent("GD_Player_GameResult_MaxCombo_" + player.equippedSkin.header, playerMaxCombo);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "MaxCombo", player.equippedSkin.header, playerMaxCombo);

        // Unlike the check in Awake, most goals here use this round's values. One-game kills use
        // >=, score needs strictly more, and survive time and combo are also strict. Total kills
        // are still read from SaveManager. With scoreCount 1000, a round of exactly 1000 does not
        // unlock.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked)
            {
                if (skinsList[i].killProgressCount > 0)
                {
                    if (SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].oneGameKillCount > 0)
                {
                    if (playerKillCount >= skinsList[i].oneGameKillCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    if (playerScore > skinsList[i].scoreCount)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if ((int)playerDieTime > skinsList[i].surviveTime)
                        unlockedSkinList.Add(i);
                }
                else if (skinsList[i].maxComboCount > 0)
                {
                    if (playerMaxCombo > skinsList[i].maxComboCount)
                        unlockedSkinList.Add(i);
                }
            }
        }

        // Routing order: an open rate popup defers everything to its buttons. A screenshot taken
        // this round opens the screenshot popup with a stats snapshot, and screenshotCloser
        // continues. Otherwise the revive offer or the dead screen comes next.
        if (!ratePopUpShowed)
        {
            if (screenshotTaken)
            {
                getScreenshotScreen();

                tempPlayerDieTime = (int)playerDieTime;
                tempPlayerScore = playerScore;
                tempPlayerKill = playerKillCount;
                tempPlayerMaxCombo = playerMaxCombo;
                tempPlayerMaxHealth = playerMaxHealth;
                tempPlayerBodySize = playerBodySize;
                tempPlayerCurrentLevel = playerCurrentLevel;
            }
            else
            {
                inGameScene.SetActive(false);

                // The revive offer needs a score of at least 700, a round that did not itself
                // start from a revive, the "StartBiggerReady" pref at 1, and a loaded rewarded ad.
                // The pref starts at 0, so no offer appears until a previous round has ended
                // normally.
                if (playerScore >= startBiggerTreshold && !playerController.isStartingFromRevive
                    && PlayerPrefs.GetInt("StartBiggerReady") == 1 && AdManager.Instance.CanShowRewardedAd() && AdManager.Instance.IsRewardedAdLoaded())
                {
                    tempPlayerDieTime = (int)playerDieTime;
                    tempPlayerScore = playerScore;
                    tempPlayerKill = playerKillCount;
                    tempPlayerMaxCombo = playerMaxCombo;
                    tempPlayerBodySize = playerBodySize;
                    tempPlayerMaxHealth = playerMaxHealth;
                    tempPlayerCurrentLevel = playerCurrentLevel;

                    getRevivePopup();
                }
                else
                {
                    // An interstitial may show when the round outlasted AdManager's minimum play
                    // time and AdManager allows it. The 0.5 s wait lets it open before the dead
                    // screen appears.
                    if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                    {
                        AdManager.Instance.ShowInterstitialAd();
                        SaveManager.Instance.AddInterstitialCount();
                        AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty(SaveManager.Instance.state.interstitialCount);

                        yield return new WaitForSeconds(.5f);
                    }

                    if (unlockedSkinList.Count > 0)
                    {
                        StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                        unlockedSkinList.Remove(unlockedSkinList[0]);
                    }

                    // Ending a revived round only clears the revive marker; ending a normal round
                    // arms the next revive offer.
                    if (playerController.isStartingFromRevive)
                    {
                        playerController.isStartingFromRevive = false;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("StartBiggerReady", 1);
                    }

                    deadScene.SetActive(true);

                    AnalyticManager.SendEvent("GD_Player_GameResult_UltimateUsed", player.ultimateClickCount);
                    AnalyticManager.LogGD_PlayerEvent("GameResult", "UltimateUsed", "", player.ultimateClickCount);
                }
            }
        }
        else
        {
            if (playerController.isStartingFromRevive)
            {
                playerController.isStartingFromRevive = false;
            }
            else
            {
                PlayerPrefs.SetInt("StartBiggerReady", 1);
            }

            AnalyticManager.SendEvent("GD_Player_GameResult_UltimateUsed", player.ultimateClickCount);
            AnalyticManager.LogGD_PlayerEvent("GameResult", "UltimateUsed", "", player.ultimateClickCount);

            if (unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        }

        // These steps run on every route. The player object is deactivated only here, after any
        // waits above, and that deactivation switches Update to the spectator camera.
        StartCoroutine(SetSkinButtonAnimation());

        if (SaveManager.Instance.state.isFirstPlay == true)
            SaveManager.Instance.SetFirstPlay(false);

        player.gameObject.SetActive(false);

        isStartBiggerReady = true;

        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
    }

    #region Tutorial Functions

    /// <summary>
    /// isFirstTuto is true only when startGame redirects a player who has not seen the tutorial.
    /// Otherwise it is opened from a menu, and whichever of the main or dead screen is visible gets
    /// hidden.
    /// </summary>
    public void getTutorialScene(bool isFirstTuto)
    {
        AnalyticManager.SendEvent("UI_Button_MainMenu_Tutorial");
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Tutorial", "");

        isFirstTutorial = isFirstTuto;

        if (isFirstTuto)
        {
            mainScene.SetActive(false);
        }
        else
        {
            if (mainScene.activeSelf)
            {
                mainScene.SetActive(false);
            }
            else
            {
                deadScene.SetActive(false);
            }
        }

        // Hides the ultimate page and shows the attack page, so the tutorial always opens on its
        // first page.
        OpenNewTutorial(tutorialMobileUltimate, tutorialMobileAttack);

        tutorialScene.SetActive(true);
    }

    public void OpenNewTutorial(Tutorial currentTutorial, Tutorial newTutorial)
    {
        currentTutorial.tutorialParentObject.SetActive(false);
        newTutorial.tutorialParentObject.SetActive(true);
    }

    /// <summary>
    /// The first tutorial leads straight into a round. One opened from a menu returns to the dead
    /// screen, whichever menu it came from.
    /// </summary>
    public void CloseTutorial()
    {
        tutorialScene.SetActive(false);

        if (isFirstTutorial)
        {
            PlayerPrefs.SetInt("TutorialSeen", 1);
            startGame();
        }
        else
        {
            deadScene.SetActive(true);
            StartCoroutine(SetSkinButtonAnimation());
        }
    }

    #endregion Tutorial Functions

    #region Screenshot Funcs

    /// <summary>
    /// Called from Update while isFlashing. It raises the white overlay's alpha to a 0.45 cap, then
    /// fades it at a quarter of the speed. At 0 it hides the overlay and ends the flash.
    /// </summary>
    private void ScreenshotFlash()
    {
        if (isFlashIncreasing)
        {
            if (tempFlashColor.a < .45f)
            {
                tempFlashColor.a += Time.deltaTime * flashSpeed;

                // Clamps the overshoot of the last step so the peak is exactly 0.45.
                if (tempFlashColor.a >= .45f)
                    tempFlashColor.a = .45f;

                screenshotFlashImage.color = tempFlashColor;
            }
            else
            {
                isFlashIncreasing = false;
            }
        }
        else
        {
            if (tempFlashColor.a > 0)
            {
                tempFlashColor.a -= Time.deltaTime * (flashSpeed * 0.25f);
                screenshotFlashImage.color = tempFlashColor;
            }
            else
            {
                isFlashing = false;
                tempFlashColor.a = 0;
                screenshotFlashImage.color = tempFlashColor;
                screenshotFlash.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Marks the round so its end shows the screenshot popup, slides the button out, and starts the
    /// capture and preview animation.
    /// </summary>
    public void takeScreenshot()
    {
        screenshotTaken = true;
        StartCoroutine(takeScreenshotButtonMover(false));
        CaptureScreenshot.instance.TakeScreenshot();
        StartCoroutine(TempScreenshotTaker());
    }

    /// <summary>
    /// Plays the flash and a shrinking thumbnail of the captured image. The button stays disabled
    /// until the thumbnail has left the screen, which stops a second capture from overlapping.
    /// </summary>
    private IEnumerator TempScreenshotTaker()
    {
        takeScreenshotButtonComponent.enabled = false;
        yield return new WaitForEndOfFrame();

        tempFlashColor = Color.white;
        tempFlashColor.a = 0;
        screenshotFlashImage.color = tempFlashColor;
        screenshotFlash.SetActive(true);

        isFlashIncreasing = true;
        isFlashing = true;

        // Waits until the capturer has produced a texture before compositing the logo version.
        yield return new WaitUntil(() => CaptureScreenshot.instance.ScreenshotTexture != null);

        CaptureScreenshot.instance.CreateScreenshotwithLogo();

        screenshotTempImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        tempScreenshotParent.gameObject.SetActive(true);

        // After 0.2 s the preview shrinks to 20%, then moves to 40% of canvas width and 28.9% of
        // its height. It waits 1 s and slides off to the right. The completion callback restores
        // scale and position for the next capture.
        DOTween.Sequence().
            SetDelay(.2f).
            Append(tempScreenshotParent.transform.DOScale(.2f, .2f)).
            Append(tempScreenshotParent.DOAnchorPos(new Vector2(canvas.sizeDelta.x * .40f, canvas.sizeDelta.y * .289f), .2f)).
            Append(tempScreenshotParent.DOAnchorPosX(canvas.sizeDelta.x, .5f).SetDelay(1f)).
            OnComplete(() =>
            {
                tempScreenshotParent.gameObject.SetActive(false);
                tempScreenshotParent.transform.localScale = Vector3.one;
                tempScreenshotParent.anchoredPosition = Vector2.zero;
                takeScreenshotButtonComponent.enabled = true;
            });
    }
    #endregion Screenshot Funcs

    #region Screenshot Screen Funcs

    /// <summary>
    /// Hides all other screens and shows the logo screenshot.
    /// </summary>
    private void getScreenshotScreen()
    {
        inGameScene.SetActive(false);
        mainScene.SetActive(false);
        deadScene.SetActive(false);
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        AnalyticManager.SendEvent("UI_Popup_Screenshot");
        AnalyticManager.LogUI_PopupEvent("Screenshot", "");

        screenShotPopUp.SetActive(true);

        // Scales the image's height by the screen's height/width ratio so it keeps the screen's
        // aspect. On a 1920×1080 landscape screen, y becomes 0.5625.
        tempScale.y = (float)Screen.height / Screen.width;
        screenshotImage.transform.localScale = tempScale;
    }

    public void closeScreenShotScreen()
    {
        screenshotTaken = false;

        screenShotPopUp.SetActive(false);
        StartCoroutine(screenshotCloser());
    }

    /// <summary>
    /// Resumes the round-end routing 0.25 s after the screenshot popup closes, using the snapshot
    /// in the temp fields. The revive gate here uses isStartBiggerReady instead of the
    /// "StartBiggerReady" pref. Captured screenshots are cleared only on the non-revive path.
    /// </summary>
    private IEnumerator screenshotCloser()
    {
        yield return new WaitForSeconds(.25f);

        if (tempPlayerScore >= startBiggerTreshold && isStartBiggerReady && !playerController.isStartingFromRevive
            && AdManager.Instance.CanShowRewardedAd() && AdManager.Instance.IsRewardedAdLoaded())
        {
            getRevivePopup();
        }
        else
        {
            if (tempPlayerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(tempPlayerDieTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                SaveManager.Instance.AddInterstitialCount();
                AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty(SaveManager.Instance.state.interstitialCount);

                yield return new WaitForSeconds(.5f);
            }

            CaptureScreenshot.instance.ClearScreenshots();

            yield return new WaitForSeconds(.5f);

            if (playerController.isStartingFromRevive)
            {
                playerController.isStartingFromRevive = false;
            }
            else
            {
                PlayerPrefs.SetInt("StartBiggerReady", 1);
            }

            if (unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }

            deadScene.SetActive(true);
        }
    }

    #endregion Screenshot Screen Funcs

    #region Skin Unlocked Screen Funcs

    /// <summary>
    /// Fills the unlock screen from the skin card's visuals and waits for both Spine skeletons. It
    /// then unlocks the skin, refreshes the skins button and counts the unlock. lastUnlockedSkin is
    /// kept for the share buttons, and a screenshot of this screen is taken for sharing.
    /// </summary>
    public IEnumerator getSkinUnlockScreen(SkinController unlockedSkin)
    {
        skinUnlockedScreen.SetActive(true);

        unlockedSkinBackgroundImage.sprite = unlockedSkin.background.sprite;

        unlockedSkinCircleBackgroundFront.color = unlockedSkin.circleBackgroundFront.color;
        unlockedSkinSkillBackgroundFront.color = unlockedSkin.circleBackgroundFront.color;

        unlockedSkinCircleBackgroundBack.color = unlockedSkin.circleBackgroundBack.color;
        unlockedSkinSkillBackgroundBack.color = unlockedSkin.circleBackgroundBack.color;

        unlockedSkinSkillIcon.sprite = unlockedSkin.miniSkillIcon.sprite;

        unlockedSkinNameText.text = unlockedSkin.nameText.text;
        unlockedSkinNameText.color = unlockedSkin.nameText.color;

        yield return new WaitWhile(() => unlockedSkinBackgroundAnimation.Skeleton == null);

        unlockedSkinBackgroundAnimation.color = unlockedSkin.backgroundColor;

        yield return new WaitWhile(() => unlockedSkinAnimation.Skeleton == null);

        unlockedSkinAnimation.Skeleton.SetSkin(unlockedSkin.skinName);
        unlockedSkinAnimation.Skeleton.SetToSetupPose();

        lastUnlockedSkin = unlockedSkin;
        unlockedSkin.unlockSkin();
        StartCoroutine(SetSkinButtonAnimation());

        AnalyticManager.SendEvent("GD_Player_Progress_Skins_Unlocked_" + unlockedSkin.header);
        AnalyticManager.LogGD_PlayerEvent("Progress", "Skins_Unlocked", unlockedSkin.header);

        AnalyticManager.SendEvent("UI_Popup_UnlockedSkin_" + unlockedSkin.header);
        AnalyticManager.LogUI_PopupEvent("UnlockedSkin", unlockedSkin.header);

        SaveManager.Instance.AddUnlockedSkinCount();
        FirebaseAnalytics.SetUserProperty("UnlockedSkinCount", SaveManager.Instance.state.unlockedSkinCount.ToString());

        CaptureScreenshot.instance.TakeScreenshot();
        StartCoroutine(SkinUnlockScreenSaver());
    }

    /// <summary>
    /// Waits for the capture started in getSkinUnlockScreen to finish, then puts its logo version
    /// on screenshotImage.
    /// </summary>
    private IEnumerator SkinUnlockScreenSaver()
    {
        yield return new WaitWhile(() => CaptureScreenshot.instance.isDone == false);

        CaptureScreenshot.instance.CreateScreenshotwithLogo();

        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
    }

    /// <summary>
    /// Shows the next queued unlock in the same open screen. Only when the queue is empty does it
    /// reset the visuals to neutral and close the screen. Captures are cleared each time.
    /// </summary>
    public void closeSkinUnlockedScreen()
    {
        if (unlockedSkinList.Count > 0)
        {
            if (unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        }
        else
        {
            unlockedSkinBackgroundImage.sprite = null;
            unlockedSkinCircleBackgroundFront.color = Color.white;
            unlockedSkinSkillBackgroundFront.color = Color.white;
            unlockedSkinCircleBackgroundBack.color = Color.white;
            unlockedSkinSkillBackgroundBack.color = Color.white;
            unlockedSkinSkillIcon.sprite = null;
            unlockedSkinNameText.text = string.Empty;
            unlockedSkinNameText.color = Color.white;

            unlockedSkinBackgroundAnimation.color = Color.white;
            unlockedSkinAnimation.Skeleton.SetSkin("default");
            unlockedSkinAnimation.Skeleton.SetToSetupPose();

            skinUnlockedScreen.SetActive(false);
        }

        CaptureScreenshot.instance.ClearScreenshots();
    }

    #endregion Skin Unlocked Screen Funcs

    /// <summary>
    /// Stores the rated state, so later round ends offer sharing instead of rating. It then opens
    /// the store page and returns to the screenshot popup or the dead screen.
    /// </summary>
    public void rateGame(bool isFromMainMenu)
    {
        if (isFromMainMenu)
        {
            AnalyticManager.SendEvent("UI_Button_MainMenu_RateApp");
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "RateApp", "");
        }
        else
        {
            AnalyticManager.SendEvent("UI_Button_RateAppPopup_Yes");
            AnalyticManager.LogUI_ButtonEvent("RateAppPopup", "Yes", "");
        }

        FirebaseAnalytics.SetUserProperty("Rate", "Yes");

        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;
        ratePopUpShowed = false;

        rateButton.SetActive(false);

        ratePopUp.SetActive(false);
        Application.OpenURL(DalraVo.Utils.StorePageURLRate);

        if (screenshotTaken)
        {
            getScreenshotScreen();
        }
        else
        {
            deadScene.SetActive(true);
        }
    }

    #region Social Button Functions

    /// <summary>
    /// An argument of 1 means the click came from the main menu, and any other value means the
    /// skins screen. The social button then rotates to the next network.
    /// </summary>
    public void likeFacebook(int clickedFromMainMenu)
    {
        if (clickedFromMainMenu == 1)
        {
            AnalyticManager.SendEvent("UI_Button_MainMenu_Facebook");
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Facebook", "");
        }
        else
        {
            AnalyticManager.SendEvent("UI_Button_SkinScreen_Facebook");
            AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Facebook", "");
        }

        SaveManager.Instance.LikeFacebook();

        facebookLikeButton.SetActive(false);
        twitterLikeButton.SetActive(true);
        youtubeButton.SetActive(false);

        // The "Social" property lists the letters of every completed action, so likes plus an
        // existing subscription report "FY".
        if (SaveManager.Instance.state.twitterFollowed && SaveManager.Instance.state.youtubeSubscribed)
            FirebaseAnalytics.SetUserProperty("Social", "FTY");
        else if (SaveManager.Instance.state.twitterFollowed)
            FirebaseAnalytics.SetUserProperty("Social", "FT");
        else if (SaveManager.Instance.state.youtubeSubscribed)
            FirebaseAnalytics.SetUserProperty("Social", "FY");
        else
            FirebaseAnalytics.SetUserProperty("Social", "F");

        DalraVo.Utils.instance.OpenFacebookPage();

        // Each still-locked skin tied to this action gets its own delayed unlock screen.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLikeFacebookSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
    }

    /// <summary>
    /// Same flow as likeFacebook for the follow action; the visible button moves on to subscribe.
    /// </summary>
    public void followTwitter(int clickedFromMainMenu)
    {
        if (clickedFromMainMenu == 1)
        {
            AnalyticManager.SendEvent("UI_Button_MainMenu_Twitter");
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Twitter", "");
        }
        else
        {
            AnalyticManager.SendEvent("UI_Button_SkinScreen_Twitter");
            AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Twitter", "");
        }

        SaveManager.Instance.FollowTwitter();

        twitterLikeButton.SetActive(false);
        facebookLikeButton.SetActive(false);
        youtubeButton.SetActive(true);

        if (SaveManager.Instance.state.facebookLiked && SaveManager.Instance.state.youtubeSubscribed)
            FirebaseAnalytics.SetUserProperty("Social", "FTY");
        else if (SaveManager.Instance.state.facebookLiked)
            FirebaseAnalytics.SetUserProperty("Social", "FT");
        else if (SaveManager.Instance.state.youtubeSubscribed)
            FirebaseAnalytics.SetUserProperty("Social", "TY");
        else
            FirebaseAnalytics.SetUserProperty("Social", "T");

        DalraVo.Utils.instance.OpenTwitterPage();

        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isFollowTwitterSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
    }

    /// <summary>
    /// Same flow for the subscribe action; the visible button cycles back to the like button.
    /// </summary>
    public void SubscribeToYoutube(int clickedFromMainMenu)
    {
        if (clickedFromMainMenu == 1)
        {
            AnalyticManager.SendEvent("UI_Button_MainMenu_Youtube");
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "Youtube", "");
        }
        else
        {
            AnalyticManager.SendEvent("UI_Button_SkinScreen_Youtube");
            AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Youtube", "");
        }

        SaveManager.Instance.SubscribeYoutube();

        twitterLikeButton.SetActive(false);
        facebookLikeButton.SetActive(true);
        youtubeButton.SetActive(false);

        if (SaveManager.Instance.state.facebookLiked && SaveManager.Instance.state.twitterFollowed)
            FirebaseAnalytics.SetUserProperty("Social", "FTY");
        else if (SaveManager.Instance.state.facebookLiked)
            FirebaseAnalytics.SetUserProperty("Social", "FY");
        else if (SaveManager.Instance.state.twitterFollowed)
            FirebaseAnalytics.SetUserProperty("Social", "TY");
        else
            FirebaseAnalytics.SetUserProperty("Social", "Y");

        DalraVo.Utils.instance.OpenYoutubePage();

        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isYoutubeSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
    }

    /// <summary>
    /// Opens the unlock screen 1.2 s after the social action.
    /// </summary>
    private IEnumerator getSkinUnlockedWithLatency(SkinController skin)
    {
        yield return new WaitForSeconds(1.2f);

        StartCoroutine(getSkinUnlockScreen(skin));
    }

    public void getLeaderboard()
    {
        AnalyticManager.SendEvent("UI_Button_MainMenu_Leaderboard");
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Leaderboard", "");

        SocialPlatformsManager.instance.ShowLeaderboard();
    }

    /// <summary>
    /// Shares the logo screenshot with a caption and store link. The preloader is shown and hidden
    /// around the share call within the same frame.
    /// </summary>
    public void shareScreenShotFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_ScreenshotPopup_Facebook");
        AnalyticManager.LogUI_ButtonEvent("ScreenshotPopup", "Facebook", "");

        MNP.ShowPreloader("Please Wait", "Loading...");

        UM_ShareUtility.FacebookShare("Hey! Look at that awesome screenshot from #facepunchio !" + DalraVo.Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);

        MNP.HidePreloader();
    }

    public void shareScreenShotTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_ScreenshotPopup_Twitter");
        AnalyticManager.LogUI_ButtonEvent("ScreenshotPopup", "Twitter", "");

        MNP.ShowPreloader("Please Wait", "Loading...");

        UM_ShareUtility.TwitterShare("Hey! Look at that awesome screenshot from #facepunchio ! " + DalraVo.Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);

        MNP.HidePreloader();
    }

    public void shareGame()
    {
        AnalyticManager.SendEvent("UI_Button_MainMenu_ShareGameLink");
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "ShareGameLink", "");

        UM_ShareUtility.ShareMedia("Share...", "Check out this game I have just found ! #facepunchio " + DalraVo.Utils.StorePageURL);
    }

    public void shareSkinOnFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_UnlockedSkinPopup_Facebook_" + lastUnlockedSkin.header);
        AnalyticManager.LogUI_ButtonEvent("UnlockedSkinPopup", "Facebook", lastUnlockedSkin.header);

        MNP.ShowPreloader("Please Wait", "Loading...");

        UM_ShareUtility.FacebookShare("Hey! Check out #facepunchio ! I've got a new champion ! " + DalraVo.Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);

        MNP.HidePreloader();
    }

    public void shareSkinOnTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_UnlockedSkinPopup_Twitter_" + lastUnlockedSkin.header);
        AnalyticManager.LogUI_ButtonEvent("UnlockedSkinPopup", "Twitter", lastUnlockedSkin.header);

        MNP.ShowPreloader("Please Wait", "Loading...");

        UM_ShareUtility.TwitterShare("Hey! Check out #facepunchio ! I've got a new champion ! " + DalraVo.Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);

        MNP.HidePreloader();
    }

    /// <summary>
    /// Moves the button 7.5 units per 0.01 s step between x = 235 (hidden) and x = 30 (shown), then
    /// snaps to the end point. Going from 235 to 30 takes 28 steps. WaitForSeconds waits at least
    /// one frame, so the speed is tied to frame rate.
    /// </summary>
    private IEnumerator takeScreenshotButtonMover(bool isOpening)
    {
        tempPos = takeScreenshotButton.anchoredPosition;

        if (isOpening)
        {
            while (takeScreenshotButton.anchoredPosition.x > 30)
            {
                tempPos.x -= 7.5f;
                takeScreenshotButton.anchoredPosition = tempPos;

                yield return wfs;
            }

            tempPos.x = 30;
            takeScreenshotButton.anchoredPosition = tempPos;
        }
        else
        {
            while (takeScreenshotButton.anchoredPosition.x < 235f)
            {
                tempPos.x += 7.5f;
                takeScreenshotButton.anchoredPosition = tempPos;

                yield return wfs;
            }

            tempPos.x = 235f;
            takeScreenshotButton.anchoredPosition = tempPos;
        }
    }

    #endregion Social Button Funcs

    #region Rate Popup Function

    /// <summary>
    /// Declining keeps the rate button on the dead screen for later. It then continues to the
    /// screenshot popup, or to the dead screen and the next queued unlock.
    /// </summary>
    public void closeRatePopup()
    {
        ratePopUpShowed = false;
        ratePopUp.SetActive(false);
        rateButton.SetActive(true);
        shareGameButton.SetActive(false);

        AnalyticManager.SendEvent("UI_Button_RateAppPopup_No");
        AnalyticManager.LogUI_ButtonEvent("RateAppPopup", "No", "");

        FirebaseAnalytics.SetUserProperty("Rate", "No");
        isRated = false;

        if (screenshotTaken)
        {
            getScreenshotScreen();
        }
        else
        {
            deadScene.SetActive(true);

            if (unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        }
    }

    #endregion Rate Popup Function

    #region Skin Scene Functions

    /// <summary>
    /// The first visit under the current skinsNewIconPrefId slides the skins strip left by 1.77
    /// canvas widths. The reset to zero below runs before the tween's 0.2 s delay ends, so the
    /// tween still starts from the origin.
    /// </summary>
    public void getSkinsScene()
    {
        eventSystem.pixelDragThreshold = 50;

        if (PlayerPrefs.GetInt("SlideToPosition" + skinsNewIconPrefId + "Update") == 0)
        {
            PlayerPrefs.SetInt("SlideToPosition" + skinsNewIconPrefId + "Update", 1);
            skinsSlider.DOAnchorPosX(canvas.sizeDelta.x * -1.77f, 1).SetDelay(.2f);
        }
        else
        {
            skinsSlider.localPosition = Vector3.zero;
        }

        deadScene.SetActive(false);

        skinsSlider.localPosition = Vector3.zero;

        skinsScene.SetActive(true);

        AnalyticManager.SendEvent("UI_Button_MainMenu_Skins");
        AnalyticManager.LogUI_ButtonEvent("MainMenu", "Skins", "");

        if (PlayerPrefs.GetInt(skinsNewIconPrefId) == 0)
        {
            skinsButtonNewIcon.SetActive(false);
            PlayerPrefs.SetInt(skinsNewIconPrefId, 1);
        }

        // Asks for a rewarded ad to preload if any locked ad skin is off cooldown.
        checkForRewardLoad(null);
    }

    /// <summary>
    /// Restores the gameplay drag threshold and redraws the skins button for any skin equipped in
    /// the scene.
    /// </summary>
    public void closeSkinsScene()
    {
        eventSystem.pixelDragThreshold = 15;

        skinsScene.SetActive(false);

        deadScene.SetActive(true);

        StartCoroutine(SetSkinButtonAnimation());
    }

    #endregion Skin Scene Functions

    #region Ultimate Functions

    /// <summary>
    /// Each skill type maps to an animator trigger and a title. Unlisted types fall back to the
    /// sprint entry.
    /// </summary>
    public void OpenSkillPopup(SkinController thisSkin)
    {
        skillTutorialPopup.SetActive(true);

        switch (thisSkin.skillType)
        {
            case SkinController.SkillType.SPEED:
                skillTutorialPopupAnimator.SetTrigger("Sprint");
                skillTutorialTitleText.text = "SPRINT";
                break;

            case SkinController.SkillType.ARMOR:
                skillTutorialPopupAnimator.SetTrigger("EnergyShield");
                skillTutorialTitleText.text = "ENERGY SHIELD";
                break;

            case SkinController.SkillType.DASH:
                skillTutorialPopupAnimator.SetTrigger("Dash");
                skillTutorialTitleText.text = "DASH";
                break;

            case SkinController.SkillType.DOUBLE_PUNCH:
                skillTutorialPopupAnimator.SetTrigger("DoublePunch");
                skillTutorialTitleText.text = "DOUBLE PUNCH";
                break;

            case SkinController.SkillType.HEALTH:
                skillTutorialPopupAnimator.SetTrigger("Heal");
                skillTutorialTitleText.text = "HEALING";
                break;

            case SkinController.SkillType.RAGE:
                skillTutorialPopupAnimator.SetTrigger("Rage");
                skillTutorialTitleText.text = "RAGE";
                break;

            case SkinController.SkillType.SPIN:
                skillTutorialPopupAnimator.SetTrigger("Spin");
                skillTutorialTitleText.text = "WHIRLWIND";
                break;

            case SkinController.SkillType.INVISIBLE:
                skillTutorialPopupAnimator.SetTrigger("Invisible");
                skillTutorialTitleText.text = "INVISIBILITY";
                break;

            case SkinController.SkillType.MEGA_PUNCH:
                skillTutorialPopupAnimator.SetTrigger("MegaPunch");
                skillTutorialTitleText.text = "MEGA PUNCH";
                break;

            default:
                skillTutorialPopupAnimator.SetTrigger("Sprint");
                skillTutorialTitleText.text = "SPRINT";
                break;
        }

        AnalyticManager.SendEvent("UI_Button_SkinScreen_Ultimate_" + thisSkin.header);
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Ultimate", thisSkin.header);
    }

    /// <summary>
    /// The "Return" trigger is set before hiding so the animator is back in its idle state when the
    /// popup next opens.
    /// </summary>
    public void CloseSkillPopup()
    {
        skillTutorialPopupAnimator.SetTrigger("Return");
        skillTutorialPopup.SetActive(false);
    }

    /// <summary>
    /// Shows the ultimate's title starting transparent at the center. It fades in over 0.2 s, then
    /// over 2 s rises half the canvas height while fading out, and hides at the end.
    /// </summary>
    public void UltimateTextAnim(SkinController.SkillType skillType)
    {
        ultimateText.color = whiteTransparent;
        ultimateTextRectTransform.anchoredPosition = Vector2.zero;

        switch (skillType)
        {
            case SkinController.SkillType.SPEED:
                ultimateText.text = "SPRINT";
                break;

            case SkinController.SkillType.ARMOR:
                ultimateText.text = "ENERGY SHIELD";
                break;

            case SkinController.SkillType.DASH:
                ultimateText.text = "DASH";
                break;

            case SkinController.SkillType.DOUBLE_PUNCH:
                ultimateText.text = "DOUBLE PUNCH";
                break;

            case SkinController.SkillType.HEALTH:
                ultimateText.text = "HEALING";
                break;

            case SkinController.SkillType.RAGE:
                ultimateText.text = "RAGE";
                break;

            case SkinController.SkillType.SPIN:
                ultimateText.text = "WHIRLWIND";
                break;

            case SkinController.SkillType.MEGA_PUNCH:
                ultimateText.text = "MEGA PUNCH";
                break;

            case SkinController.SkillType.INVISIBLE:
                ultimateText.text = "INVISIBILITY";
                break;

            default:
                ultimateText.text = "SPRINT";
                break;
        }

        ultimateText.gameObject.SetActive(true);

        ultimateTextSequence =
        DOTween.Sequence().Append(ultimateText.DOFade(1, .2f)).Append(ultimateTextRectTransform.DOAnchorPos(new Vector2(0, canvas.sizeDelta.y / 2), 2f)).Join(ultimateText.DOFade(0, 2f)).OnComplete(
            () =>
            {
                ultimateText.gameObject.SetActive(false);
            });
    }

    #endregion Ultimate Functions

    #region Revive Functions

    /// <summary>
    /// Shows the revive offer with the snapshot score and kills.
    /// </summary>
    private void getRevivePopup()
    {
        AnalyticManager.SendEvent("UI_Popup_Revive");
        AnalyticManager.LogUI_PopupEvent("Revive", "");

        reviveScoreText.text = tempPlayerScore.ToString();
        reviveKillText.text = tempPlayerKill.ToString();

        getPreviousLevelPopup.SetActive(true);
    }

    /// <summary>
    /// Declining a revive goes through the same cleanup as a failed ad, but may show an
    /// interstitial.
    /// </summary>
    public void CloseGetPreviousLevelPopup()
    {
        AnalyticManager.SendEvent("UI_Button_RevivePopup_No");
        AnalyticManager.LogUI_ButtonEvent("RevivePopup", "No", "");

        StartCoroutine(CloseRevive());
    }

    /// <summary>
    /// isSuccess is false when a revive ad did not finish, which skips the interstitial. Either way
    /// the snapshot is reset and the revive offer is disabled for the rest of the session. The dead
    /// screen and the next queued unlock then show.
    /// </summary>
    private IEnumerator CloseRevive(bool isSuccess = true)
    {
        if (isSuccess && playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
        {
            AdManager.Instance.ShowInterstitialAd();
            SaveManager.Instance.AddInterstitialCount();
            AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty(SaveManager.Instance.state.interstitialCount);

            yield return new WaitForSeconds(.5f);
        }

        getPreviousLevelPopup.SetActive(false);

        tempPlayerDieTime = 0;
        tempPlayerScore = 0;
        tempPlayerKill = 0;
        tempPlayerMaxCombo = 0;
        tempPlayerMaxHealth = catMinHealth;
        tempPlayerBodySize = minBodySize;
        tempPlayerCurrentLevel = 1;

        isStartBiggerReady = false;

        AnalyticManager.SendEvent("GD_Player_GameResult_UltimateUsed", player.ultimateClickCount);
        AnalyticManager.LogGD_PlayerEvent("GameResult", "UltimateUsed", "", player.ultimateClickCount);

        if (unlockedSkinList.Count > 0)
        {
            StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }

        deadScene.SetActive(true);
    }

    #endregion Revive Functions

    #region Rewarded Function

    /// <summary>
    /// Subscriptions are paired with OnDisable so a disabled manager receives no ad callbacks.
    /// </summary>
    public void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved += AdManager_OnRewardedAdRemoved;
    }

    public void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved -= AdManager_OnRewardedAdRemoved;
    }

    /// <summary>
    /// Revive path: tempAdSkin is null here, so the result handler revives the player.
    /// </summary>
    public void ShowIncentivizedAd()
    {
        getPreviousLevelPopup.SetActive(false);

        AnalyticManager.SendEvent("UI_Button_RevivePopup_Yes");
        AnalyticManager.LogUI_ButtonEvent("RevivePopup", "Yes", "");

        AdManager.Instance.ShowRewardedAd();
        SaveManager.Instance.AddRewardedCount();
        AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(SaveManager.Instance.state.rewardedCount);
    }

    /// <summary>
    /// Skin-ad path: tempAdSkin is set by GetSkinAdPanel. The event name includes the watch number
    /// about to be earned, which is the stored count plus 1.
    /// </summary>
    public void ShowOutOfFlowIncentivizedAd()
    {
        if (tempAdSkin != null)
        {
            AnalyticManager.SendEvent("UI_Button_UnlockedSkinWithAdScreen_WatchAd" + tempAdSkin.adWatchCount + "_Yes_" + (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1));
            AnalyticManager.LogUI_ButtonEvent("UnlockedSkinWithAdScreen", "WatchAd" + tempAdSkin.adWatchCount, "Yes", PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1);
        }

        AdManager.Instance.ShowOutOfFlowRewardedAd();
        SaveManager.Instance.AddRewardedCount();
        AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(SaveManager.Instance.state.rewardedCount);
    }

    #endregion Rewarded Functions

    #region Revive Funcs

    /// <summary>
    /// Restarts the round as a revive and restores the snapshot. It clears the "StartBiggerReady"
    /// pref so the revived round cannot offer another revive. startGame(true) zeroes the stats
    /// first, then they are overwritten and passed to playerController.getPreviousLevel.
    /// </summary>
    public void revive()
    {
        if (!player.gameObject.activeSelf)
        {
            getPreviousLevelPopup.SetActive(false);

            isStartBiggerReady = false;
            PlayerPrefs.SetInt("StartBiggerReady", 0);

            playerController.isStartingFromRevive = true;

            startGame(true);

            playerKillCount = tempPlayerKill;
            playerDieTime = tempPlayerDieTime;
            playerScore = tempPlayerScore;
            playerMaxHealth = tempPlayerMaxHealth;
            playerBodySize = tempPlayerBodySize;
            playerMaxCombo = tempPlayerMaxCombo;
            playerCurrentLevel = tempPlayerCurrentLevel;

            playerboardComboText.text = tempPlayerMaxCombo.ToString();

            playerController.getPreviousLevel(tempPlayerScore, tempPlayerBodySize, tempPlayerMaxHealth, tempPlayerCurrentLevel);

            tempPlayerScore = 0;
            tempPlayerKill = 0;
            tempPlayerDieTime = 0;
            tempPlayerMaxCombo = 0;
            tempPlayerBodySize = minBodySize;
            tempPlayerMaxHealth = catMaxHealth;
            tempPlayerCurrentLevel = 1;
        }
    }

    #endregion Revive Funcs

    #region FyberFunc
    /// <summary>
    /// Routes the rewarded result by tempAdSkin. A finished ad either revives or adds a skin-ad
    /// watch. An unfinished revive ad closes the offer without an interstitial, and an unfinished
    /// skin ad just redraws the panel.
    /// </summary>
    private void AdManager_OnRewardedAdResult(string placementId, AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            if (tempAdSkin == null)
            {
                revive();

                AnalyticManager.SendEvent("BU_Revive_Complete");
                FirebaseAnalytics.LogEvent("BU_Revive_Complete");
                FB.LogAppEvent("BU_Revive_Complete");
            }
            else
            {
                onSkinAdWatched();
            }
        }
        else if (tempAdSkin == null)
        {
            StartCoroutine(CloseRevive(false));

            AnalyticManager.SendEvent("BU_Revive_Incomplete");
            FirebaseAnalytics.LogEvent("BU_Revive_Incomplete");
            FB.LogAppEvent("BU_Revive_Incomplete");
        }
        else
        {
            GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
        }
    }

    /// <summary>
    /// If the ad goes away while the revive popup is open, the offer is treated as declined.
    /// </summary>
    private void AdManager_OnRewardedAdRemoved()
    {
        if (getPreviousLevelPopup.activeSelf)
        {
            CloseGetPreviousLevelPopup();
        }
    }
    #endregion FyberFunc

    /// <summary>
    /// Sorts the cats' scores, ids and names together in descending order with a selection sort
    /// each frame, about 350 comparisons for 26 entries. It records the player's rank and moves the
    /// first-rank marker. It then writes the top three rows plus either a fourth top row or the
    /// player's own row.
    /// </summary>
    public void printScores()
    {
        ids.Clear();
        scores.Clear();
        names.Clear();

        for (int i = 0; i < cats.Count; i++)
        {
            scores.Add(cats[i].score);
            ids.Add(cats[i].catId);
            names.Add(cats[i].catName);
        }
        for (int i = 0; i < scores.Count; i++)
        {
            max = scores[i];
            maxIndex = i;
            // Scans only the unsorted tail from i, then swaps the maximum into position i in all
            // three lists so they stay aligned.
            for (int j = i; j < scores.Count; j++)
                if (scores[j] > max)
                {
                    max = scores[j];
                    maxIndex = j;
                }
            tempScore = scores[i];
            scores[i] = scores[maxIndex];
            scores[maxIndex] = tempScore;

            tempId = ids[i];
            ids[i] = ids[maxIndex];
            ids[maxIndex] = tempId;

            tempName = names[i];
            names[i] = names[maxIndex];
            names[maxIndex] = tempName;

            if (ids[i] == player.catId)
            {
                // While the player's score is 0 the rank is not updated from the sort, so the
                // placeholder rank stays.
                if (playerScore != 0)
                {
                    playerRank = i + 1;
                }
                if (playerRank != 1)
                {
                    player.firstRankCursor.SetActive(false);
                }
                else
                {
                    player.firstRankCursor.SetActive(true);
                }
            }
        }

        // Once per round, a player with score 0 is shown at a random rank from NUMBER_OF_CATS−5 to
        // NUMBER_OF_CATS, which is 20 to 25; integer Random.Range excludes its max, hence the +1.
        if (playerScore == 0 && !firstRankFlag)
        {
            firstRankFlag = true;
            playerRank = UnityEngine.Random.Range(NUMBER_OF_CATS - 5, NUMBER_OF_CATS + 1);
        }

        // If the player is in the top three, four sorted rows are drawn with the player's row
        // highlighted. Otherwise three rows are drawn and row 3 shows the player with playerRank.
        playerCount = 3;
        for (int i = 0; i < 3; i++)
        {
            if (ids[i] == player.catId)
            {
                playerCount = 4;
            }
        }

        for (int i = 0; i < playerCount; i++)
        {
            // On the first row pass the marker shows only on the top-scoring cat, overriding the
            // player marker set during the sort.
            if (i == 0)
            {
                for (int j = 0; j < cats.Count; j++)
                {
                    if (ids[0] == cats[j].catId)
                    {
                        cats[j].firstRankCursor.SetActive(true);
                    }
                    else
                    {
                        cats[j].firstRankCursor.SetActive(false);
                    }
                }
            }

            if (playerCount == 4)
            {
                if (ids[i] == player.catId)
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    leaderboardNames[i].color = Color.white;
                    leaderboardScores[i].color = Color.white;
                }
                else
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    leaderboardNames[i].color = greyColor;
                    leaderboardScores[i].color = greyColor;
                }

                // Names of 13 or more characters are cut to 12 plus "."; a 15-character name shows
                // its first 12 characters and a dot.
                if (names[i].Length < 13)
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                }
                else
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                }

                leaderboardScores[i].text = "" + scores[i];
            }
            else
            {
                leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                leaderboardNames[i].color = greyColor;
                leaderboardScores[i].color = greyColor;

                if (names[i].Length < 13)
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                }
                else
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                }

                leaderboardScores[i].text = "" + scores[i];

                // Row 3 is rewritten on each of the three iterations with the same player values.
                leaderBoard.GetChild(3).GetChild(0).gameObject.SetActive(true);
                leaderboardNames[3].color = Color.white;
                leaderboardScores[3].color = Color.white;
                if (player.catName.Length < 13)
                {
                    leaderboardNames[3].text = playerRank + ". " + player.catName;
                }
                else
                {
                    leaderboardNames[3].text = playerRank + ". " + player.catName.Substring(0, 12) + ".";
                }

                leaderboardScores[3].text = "" + playerScore;
            }
        }

        playerboardKillText.text = playerKillCount.ToString();
        playerboardTimeText.text = ((int)playerDieTime).ToString();
    }

    #region Skin Ad Functions
    /// <summary>
    /// Linear search by name; returns null when no entry matches.
    /// </summary>
    private SkinRefList GetSkin(string skinName)
    {
        for (int i = 0; i < skinRefList.Count; i++)
        {
            if (skinRefList[i].SkinName.Equals(skinName))
            {
                return skinRefList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Fills the watch-ad panel for selectedSkin and shows the watch count as "(watched/required)",
    /// for example "(2/5)". The skin is ready when no ad time is stored or 24 hours have passed
    /// since it. Then the panel shows the ready state or "no video", depending on whether an ad is
    /// loaded; otherwise the countdown shows. tempAdSkin is set last, which routes the next ad
    /// result to this skin.
    /// </summary>
    public void GetSkinAdPanel(string skinName, int watchCount, SkinController selectedSkin)
    {
        AnalyticManager.SendEvent("UI_Button_SkinScreen_WatchAd" + selectedSkin.adWatchCount);
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "WatchAd" + selectedSkin.adWatchCount, "");

        skinAdCharacterBackground.sprite = selectedSkin.background.sprite;
        skinAdCharacterName.text = selectedSkin.nameText.text;
        skinAdCharacterName.color = selectedSkin.nameText.color;
        skinAdCircleBackgroundFront.color = selectedSkin.circleBackgroundFront.color;
        skinAdCircleBackgroundBack.color = selectedSkin.circleBackgroundBack.color;

        StartCoroutine(SetSkinAdPanel(selectedSkin.skinName));

        skinAdWatchCountText.text = "(" + PlayerPrefs.GetInt("AdWatchCount" + skinName) + "/" + watchCount + ")";

        if (PlayerPrefs.GetString(skinName + "AdTime") != string.Empty)
        {
            tempSkinAdTimeLong = Convert.ToInt64(PlayerPrefs.GetString(skinName + "AdTime"));
            skinAdDateValue = System.DateTime.FromBinary(tempSkinAdTimeLong);

            tempAdDateTime = skinAdDateValue;

            if (System.DateTime.Compare(tempAdDateTime.AddDays(1), System.DateTime.Now) > 0)
            {
                skinAdTimeDifference = tempAdDateTime.AddDays(1) - System.DateTime.Now;
                skinAdCooldownText.text = new System.DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
            }
        }

        // The empty-string test comes first in the ||, so tempAdDateTime, which can still hold
        // another skin's time, is only compared when this skin has a stored time.
        if (PlayerPrefs.GetString(skinName + "AdTime") == string.Empty || System.DateTime.Compare(tempAdDateTime.AddDays(1), System.DateTime.Now) <= 0)
        {
            if (AdManager.Instance.IsRewardedAdLoaded())
            {
                skinAdWaitingPanel.SetActive(false);
                skinAdReadyPanel.SetActive(true);

                AnalyticManager.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_AdsAvaliable");
                AnalyticManager.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "AdsAvaliable");
            }
            else
            {
                skinAdWaitingPanel.SetActive(true);
                skinAdReadyPanel.SetActive(false);

                skinAdCooldownText.gameObject.SetActive(false);
                skinAdWaitDescriptionText.text = "There is no video :(\nCheck back soon!";

                AnalyticManager.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_NoAds");
                AnalyticManager.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "NoAds");
            }
        }
        else
        {
            skinAdWaitingPanel.SetActive(true);
            skinAdReadyPanel.SetActive(false);

            skinAdCooldownText.gameObject.SetActive(true);
            skinAdWaitDescriptionText.text = "New video is coming in:";

            AnalyticManager.SendEvent("UI_Popup_UnlockedSkinWithAdScreen_WatchAd" + selectedSkin.adWatchCount + "_Timer");
            AnalyticManager.LogUI_PopupEvent("UnlockedSkinWithAdScreenWatchAd" + selectedSkin.adWatchCount, "Timer");
        }

        skinsExitButton.SetActive(false);
        watchSkinAdPanel.SetActive(true);
        skinsParent.gameObject.SetActive(false);

        tempAdSkin = selectedSkin;
    }

    /// <summary>
    /// Waits for the panel's Spine skeleton to exist before applying the skin.
    /// </summary>
    private IEnumerator SetSkinAdPanel(string skinName)
    {
        yield return new WaitWhile(() => skinAdPanelCharacterAnimation.Skeleton == null);

        skinAdPanelCharacterAnimation.Skeleton.SetSkin(skinName);
        skinAdPanelCharacterAnimation.Skeleton.SetToSetupPose();
    }

    /// <summary>
    /// Clearing tempAdSkin makes later rewarded results count as revive results.
    /// </summary>
    public void closeSkinAdPanel()
    {
        watchSkinAdPanel.SetActive(false);
        skinsParent.gameObject.SetActive(true);
        skinsExitButton.SetActive(true);
        tempAdSkin = null;
    }

    /// <summary>
    /// Counts one finished watch in PlayerPrefs. When the count reaches adWatchCount (the third
    /// watch for a skin needing 3), the skin is unlocked and the panel closed. Otherwise now is
    /// saved as the start of the 24-hour cooldown and the panel redrawn.
    /// </summary>
    private void onSkinAdWatched()
    {
        PlayerPrefs.SetInt("AdWatchCount" + tempAdSkin.skinName, PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1);

        if (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) >= tempAdSkin.adWatchCount)
        {
            StartCoroutine(getSkinUnlockScreen(tempAdSkin));
            closeSkinAdPanel();
        }
        else
        {
            PlayerPrefs.SetString(tempAdSkin.skinName + "AdTime", System.DateTime.Now.ToBinary().ToString());
            GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
        }

        checkForRewardLoad(tempAdSkin);
        tempAdSkin = null;
    }

    /// <summary>
    /// Requests a rewarded ad when any locked ad skin, other than the one just watched, is off
    /// cooldown and none is loaded. A null argument checks every ad skin.
    /// </summary>
    private void checkForRewardLoad(SkinController exludingCheckSkin)
    {
        for (int i = 0; i < adSkinsList.Count; i++)
        {
            if (exludingCheckSkin == null || (exludingCheckSkin != null && adSkinsList[i] != exludingCheckSkin))
            {
                if (adSkinsList[i].isLocked)
                {
                    if (PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime") != string.Empty)
                    {
                        tempSkinAdCheckTimeLong = Convert.ToInt64(PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime"));
                        skinAdCheckDateValue = System.DateTime.FromBinary(tempSkinAdCheckTimeLong);

                        tempAdCheckDateTime = skinAdCheckDateValue;

                        if (System.DateTime.Compare(tempAdCheckDateTime.AddDays(1), System.DateTime.Now) > 0)
                        {
                            skinAdCheckTimeDifference = tempAdCheckDateTime.AddDays(1) - System.DateTime.Now;
                        }
                    }

                    if (PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime") == string.Empty || System.DateTime.Compare(tempAdCheckDateTime.AddDays(1), System.DateTime.Now) <= 0)
                    {
                        if (!AdManager.Instance.IsRewardedAdLoaded())
                        {
                            AdManager.Instance.RequestRewardedAd();
                        }
                    }
                }
            }
        }
    }

    #endregion Skin Ad Functions

    #region Close App Functions

    /// <summary>
    /// Android-only: the Java toast is built through the bridge on every call.
    /// </summary>
    private void ShowToast(string toastText)
    {
        UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        Toast = new AndroidJavaClass("android.widget.Toast");

        javaString = new AndroidJavaObject("java.lang.String", toastText);
        toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
        toast.Call("show");
    }
    #endregion Close App Functions

    #region Delegates

    /// <summary>
    /// Signature of OnGameStart and OnGameEnd.
    /// </summary>
    public delegate void GameActions();

    #endregion Delegates

    #region Level
    /// <summary>
    /// A level entry edited in the Inspector list levels: a name, a score limit and a body size
    /// cap.
    /// </summary>
    [Serializable]
    public class Level
    {
        public string levelName;
        public int limitScore;
        public float maxBodySize;
    }
    #endregion Level
}
