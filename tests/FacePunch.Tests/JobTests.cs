/*
 * Plays the game through its public handlers and checks screens, texts, saved state and
 * Engine.log, the way a player would see them. Each test starts from GameTest's fresh phone. Play,
 * PlayGame and Die drive a game, and Wait and Frame advance it frame by frame. Launch restarts the
 * game but keeps PlayerPrefs, so a test can check what survives a restart. Log checks work because
 * the platform writes opened pages, toasts and leaderboards to Engine.log.
 */
using System.Linq;
using FyberPlugin;
using UnityEngine;
using Xunit;

// One test for each job of ../shared/JOBS.md, played as a person would.
public class JobTests : GameTest
{
    [Fact]
    public void Launch_FirstStartShowsMenuArenaAndSavedSkin_LaterStartShowsResultsAndEarnedSkins()
    {
        // A first start opens on the main menu, not on the results.
        Assert.True(game.mainScene.activeSelf);
        Assert.False(game.deadScene.activeSelf);
        // There are 26 cats counting the player. The other 25 are active and carry 25 distinct
        // names, so no name repeats on the board.
        Assert.Equal(26, game.cats.Count);
        Assert.Equal(25, game.cats.Where(x => x != game.player && x.gameObject.activeSelf).Select(x => x.catName).Distinct().Count());
        // At start, the active pooled pieces and the pieces held in every cat's ultimatePieceCount
        // add up to 202.
        Assert.Equal(202, PoolManager.Instance.poolDictionary["Piece"].Count(x => x.activeSelf) + game.cats.Sum(x => x.ultimatePieceCount));
        Assert.Equal("defaultSkin", game.player.equippedSkin.skinName);

        // These steps give the next start a finished game at 120 points, the ninja skin unlocked
        // and equipped, and 20 kills. Each of them is written to PlayerPrefs.json.
        PlayGame(120);
        Skin("ninja").unlockSkin();
        Skin("ninja").equipSkin();
        for (int i = 0; i < 20; i++)
            SaveManager.Instance.AddKill();
        // Launch rebuilds the scene from what was saved. Wait(.2f) runs about 12 frames at 60 a
        // second, which gives the start-up time to open the results and the unlock screen.
        Launch();
        Wait(.2f);

        Assert.True(game.deadScene.activeSelf);
        Assert.Equal("120", game.lastPlayerScoreText.text);
        Assert.Equal("120", game.bestPlayerScoreText.text);
        Assert.Equal("ninja", game.player.equippedSkin.skinName);
        Assert.Equal("ninja", game.skinButtonAnimation.Skeleton.skinName);
        // The 20 kills earn the boxer skin at start, and its name is shown in capitals on the
        // unlock screen.
        Assert.True(game.skinUnlockedScreen.activeSelf);
        Assert.Equal("BOXER", game.unlockedSkinNameText.text);
        Assert.False(Skin("boxer").isLocked);
    }

    [Fact]
    public void Play_FirstTimeThroughTutorial_NameTypedOrDefault_RandomSkinForOneGame()
    {
        // The first play opens the tutorial instead of the arena, and the player stays inactive
        // until the tutorial is closed.
        game.ClickedPlayButton("MainMenu");
        Assert.True(game.tutorialScene.activeSelf);
        Assert.True(game.tutorialMobileAttack.tutorialParentObject.activeSelf);
        Assert.False(game.player.gameObject.activeSelf);

        // Closing the tutorial starts the game. With no name typed, the player is called
        // facepunch.io.
        game.CloseTutorial();
        Assert.True(game.inGameScene.activeSelf);
        Assert.True(game.player.gameObject.activeSelf);
        Assert.Equal("facepunch.io", game.player.catName);
        Die();

        // A name typed in the results field is used for the next game and saved under PlayerName.
        // The tutorial does not come back.
        game.deadSceneInputField.text = "Tom";
        game.ClickedPlayButton("MainMenu");
        Assert.False(game.tutorialScene.activeSelf);
        Assert.Equal("Tom", game.player.name);
        Assert.Equal("Tom", PlayerPrefs.GetString("PlayerName"));
        Die();

        // A random pick may land on the default skin, so this tries up to 30 games until another
        // skin shows. Each try checks that the last MainMenu_Play_ log line ends with the equipped
        // skin's header.
        bool otherSkin = false;
        for (int i = 0; i < 30 && !otherSkin; i++)
        {
            game.PlayWithRandomSkin();
            otherSkin = game.player.equippedSkin.skinName != "defaultSkin";
            Assert.EndsWith("_Play_" + game.player.equippedSkin.header, Engine.log.FindLast(x => x.Contains("MainMenu_Play_")));
            Die();
        }
        Assert.True(otherSkin);

        // An ordinary play after that returns to the default skin, so a random skin lasts one game
        // only.
        game.ClickedPlayButton("MainMenu");
        Assert.Equal("defaultSkin", game.player.equippedSkin.skinName);
        Assert.EndsWith("_Play_defaultSkin", Engine.log.FindLast(x => x.Contains("MainMenu_Play_")));
    }

    [Fact]
    public void Arena_MoveCollectGrowPunchKillComboUltimate_CameraFollows()
    {
        // Before play starts, the camera is centred on one of the other cats.
        Transform camera = game.playerController.gameCamera.transform;
        Frame();
        Assert.Contains(game.cats, x => x != game.player && x.transform.position.x == camera.position.x && x.transform.position.y == camera.position.y);

        // Play puts the player at (-49, -49). Holding the joystick right for one second brings x
        // to between -42 and -40, about 7 to 9 units a second, and the camera's x follows it to 3
        // decimal places.
        Play();
        Cat player = game.player;
        game.joyStick.HorizintalAxis.Value = 1;
        Wait(1);
        game.joyStick.HorizintalAxis.Value = 0;
        Frame();
        Assert.InRange(player.transform.position.x, -42, -40);
        Assert.Equal(player.transform.position.x, camera.position.x, 3);

        // An active piece moved onto the player is taken on the next frame: it goes back to the
        // pool inactive and the score becomes 10.
        GameObject piece = PoolManager.Instance.poolDictionary["Piece"].Find(x => x.activeSelf);
        piece.transform.position = player.transform.position;
        Frame();
        Assert.False(piece.activeSelf);
        Assert.Equal(10, player.score);

        // Adding 400 brings the score to 410, which gives level 3, a larger body and a wider
        // camera.
        float zoom = game.playerController.gameCamera.orthographicSize;
        player.AddScore(400);
        Wait(.5f);
        Assert.Equal(3, game.playerCurrentLevel);
        Assert.True(game.playerBodySize > game.minBodySize);
        Assert.True(game.playerController.gameCamera.orthographicSize > zoom);

        // An enemy one unit to the right loses catTakeDamageSlot health from the punch at once.
        Cat enemy = game.cats[0];
        enemy.transform.position = player.transform.position + new Vector3(1, 0, 0);
        float health = enemy.health;
        game.playerController.Attack();
        Assert.Equal(health - game.catTakeDamageSlot, enemy.health);
        // The wait lets the next punch come. The enemy is set to 1 health and 50 points so this
        // punch kills it: combo 2, kill 1, and 410 + 50 = 460 points.
        Wait(.6f);
        enemy.transform.position = player.transform.position + new Vector3(1, 0, 0);
        enemy.health = 1;
        enemy.score = 50;
        game.playerController.Attack();
        Frame();
        Assert.Equal("2", game.playerboardComboText.text);
        Assert.Equal(2, game.playerMaxCombo);
        Assert.Equal("1", game.playerboardKillText.text);
        Assert.Equal(460, game.playerScore);
        Assert.Equal(1, Saved.totalKillCount);
        // The killed cat's object stays active, back at the minimum body size.
        Assert.True(enemy.gameObject.activeSelf);
        Assert.Equal(game.minBodySize, enemy.bodySize);

        // Nine pieces are not enough, so the ultimate text stays hidden. With 12 pieces, 10 are
        // spent, which leaves 2, and the equipped skin's skill title shows.
        player.ultimatePieceCount = 9;
        game.playerController.UseUltimate();
        Assert.False(game.ultimateText.gameObject.activeSelf);
        player.ultimatePieceCount = 12;
        game.playerController.UseUltimate();
        Assert.Equal(2, player.ultimatePieceCount);
        Assert.Equal(1, player.ultimateClickCount);
        Assert.True(game.ultimateText.gameObject.activeSelf);
        Assert.Equal("SPRINT", game.ultimateText.text);
        // The ultimate text is hidden again within 2.5 seconds. The board time shows the whole
        // seconds of playerDieTime.
        Wait(2.5f);
        Assert.False(game.ultimateText.gameObject.activeSelf);
        Assert.Equal(((int)game.playerDieTime).ToString(), game.playerboardTimeText.text);
    }

    [Fact]
    public void GameOver_ShowsResultsSavesBestsAndReportsThem()
    {
        // A game ends at 1600 points with 2 kills.
        Play();
        game.player.AddScore(1600);
        game.playerKillCount = 2;
        Frame();
        Die();

        Assert.True(game.deadScene.activeSelf);
        Assert.False(game.inGameScene.activeSelf);
        Assert.False(game.player.gameObject.activeSelf);
        Assert.Equal("1600", game.lastPlayerScoreText.text);
        Assert.Equal("1600", game.bestPlayerScoreText.text);
        Assert.Equal("2", game.lastKillText.text);
        // The game over saves 1600 as both the last and the best score, and clears isFirstPlay.
        Assert.Equal(1600, Saved.bestScore);
        Assert.Equal(1600, Saved.lastScore);
        Assert.False(Saved.isFirstPlay);
        Assert.Equal("CHAMPION", game.unlockedSkinNameText.text);

        // Social.ReportScore keeps the highest score for each board in Leaderboards.json, and
        // ShowLeaderboardUI logs each board as "name: value". These lines therefore show the
        // scores reported from this game.
        Launch();
        game.getLeaderboard();
        Assert.True(Logged("facepunch_highscore: 1600"));
        Assert.True(Logged("facepunch_kills: 2"));
    }

    [Fact]
    public void Revive_NoGoesToResults_YesPutsPlayerBackAtOldScore()
    {
        // A first game at 0 makes the next game not the first, so the game at 800 offers the
        // revive popup with its score instead of the results.
        PlayGame(0);
        PlayGame(800);
        Assert.True(game.getPreviousLevelPopup.activeSelf);
        Assert.Equal("800", game.reviveScoreText.text);
        Assert.False(game.deadScene.activeSelf);
        // Declining closes the popup, and the results show on the next frame.
        game.CloseGetPreviousLevelPopup();
        Frame();
        Assert.False(game.getPreviousLevelPopup.activeSelf);
        Assert.True(game.deadScene.activeSelf);

        // With Fyber.watchToEnd set, the ad is watched, and the player comes back at 800 points
        // and level 4 as a revived player. One rewarded ad is counted.
        PlayGame(800);
        game.ShowIncentivizedAd();
        Assert.False(game.getPreviousLevelPopup.activeSelf);
        Assert.True(game.player.gameObject.activeSelf);
        Frame();
        Assert.Equal(800, game.playerScore);
        Assert.Equal(800, game.player.score);
        Assert.Equal(4, game.player.level);
        Assert.True(game.playerController.isStartingFromRevive);
        Assert.Equal(1, Saved.rewardedCount);

        // A second death in the revived game goes straight to the results, with no second offer.
        Die();
        Assert.False(game.getPreviousLevelPopup.activeSelf);
        Assert.True(game.deadScene.activeSelf);
    }

    [Fact]
    public void Screenshot_ButtonSlidesIn_FlashAndThumbnail_ScreenSharesThenGoesOn()
    {
        // The screenshot button slides in: its x is 235 after 2.5 seconds and 30 after 4 seconds.
        Play();
        Wait(2.5f);
        Assert.Equal(235, game.takeScreenshotButton.anchoredPosition.x);
        Wait(1.5f);
        Assert.Equal(30, game.takeScreenshotButton.anchoredPosition.x);

        // Texture2D.ReadPixels fills the capture with black, so only the presence of a texture is
        // checked. Within 0.1 seconds the flash and the thumbnail show; by 2.6 seconds both are
        // gone and the button works again.
        game.takeScreenshot();
        Wait(.1f);
        Assert.True(game.screenshotFlash.activeSelf);
        Assert.True(game.tempScreenshotParent.gameObject.activeSelf);
        Assert.NotNull(game.screenshotTempImage.texture);
        Wait(2.5f);
        Assert.False(game.screenshotFlash.activeSelf);
        Assert.False(game.tempScreenshotParent.gameObject.activeSelf);
        Assert.True(game.takeScreenshotButtonComponent.enabled);

        // Another screenshot frees the textures of the one before.
        Texture firstRead = CaptureScreenshot.instance.ScreenshotTexture;
        // The first screenshot's textures are kept here to be checked after the second one.
        Texture firstWithLogo = game.screenshotTempImage.texture;
        game.takeScreenshot();
        Wait(2.5f);
        Assert.True(firstRead == null && firstWithLogo == null);
        Assert.True(game.screenshotTempImage.texture != null);

        // Dying after a screenshot opens the screenshot popup before the results.
        Die();
        Assert.True(game.screenShotPopUp.activeSelf);
        Assert.False(game.deadScene.activeSelf);
        Assert.NotNull(game.screenshotImage.texture);

        game.shareScreenShotFacebook();
        game.shareScreenShotTwitter();
        Assert.True(Logged("Share on Facebook: Hey! Look at that awesome screenshot"));
        Assert.True(Logged("Share on Twitter: Hey! Look at that awesome screenshot"));

        // Closing the popup shows the results within a second and clears the screenshot texture.
        game.closeScreenShotScreen();
        Wait(1);
        Assert.False(game.screenShotPopUp.activeSelf);
        Assert.True(game.deadScene.activeSelf);
        Assert.True(game.screenshotImage.texture == null);
    }

    [Fact]
    public void SkinsScreen_OpenEquipSkillPopupsClose()
    {
        PlayGame(0);
        game.getSkinsScene();
        Assert.True(game.skinsScene.activeSelf);
        Assert.False(game.deadScene.activeSelf);

        // Equipping the locked boxer skin leaves default saved. The unlocked ninja skin is both
        // saved and put on the player.
        Skin("boxer").equipSkin();
        Assert.Equal("defaultSkin", Saved.equippedSkinName);
        Skin("ninja").unlockSkin();
        Skin("ninja").equipSkin();
        Assert.Equal("ninja", Saved.equippedSkinName);
        Assert.Equal("ninja", game.player.equippedSkin.skinName);

        // The titles are indexed by the SkillType value, so each of the first nine skins must show
        // the title of its own skill.
        string[] titles = { "SPRINT", "ENERGY SHIELD", "DASH", "DOUBLE PUNCH", "HEALING", "RAGE", "WHIRLWIND", "INVISIBILITY", "MEGA PUNCH" };
        foreach (SkinController skin in game.skinsList.Take(9))
        {
            game.OpenSkillPopup(skin);
            Assert.True(game.skillTutorialPopup.activeSelf);
            Assert.Equal(titles[(int)skin.skillType], game.skillTutorialTitleText.text);
            game.CloseSkillPopup();
            Assert.False(game.skillTutorialPopup.activeSelf);
        }

        // Closing the skins screen returns to the results.
        game.closeSkinsScene();
        Assert.False(game.skinsScene.activeSelf);
        Assert.True(game.deadScene.activeSelf);
    }

    [Fact]
    public void SkinsForAds_WatchedAdsCountThenUnlock()
    {
        PlayGame(0);
        game.getSkinsScene();
        // Asking for a locked skin's ad opens the panel in its ready state, with no ads counted
        // yet.
        Skin("ninja").watchAd();
        Assert.True(game.watchSkinAdPanel.activeSelf);
        Assert.True(game.skinAdReadyPanel.activeSelf);
        Assert.Equal("(0/3)", game.skinAdWatchCountText.text);

        // One ad counts 1 of 3 and starts a wait that reads 23:59: at first, a 24-hour wait just
        // begun.
        game.ShowOutOfFlowIncentivizedAd();
        Frame();
        Assert.Equal("(1/3)", game.skinAdWatchCountText.text);
        Assert.True(game.skinAdWaitingPanel.activeSelf);
        Assert.True(game.skinAdCooldownText.gameObject.activeInHierarchy);
        Assert.StartsWith("23:59:", game.skinAdCooldownText.text);

        // The saved count is set to 2 and the saved time cleared under the keys the game reads, so
        // the next ad is the third one, with no wait.
        game.closeSkinAdPanel();
        PlayerPrefs.SetInt("AdWatchCount" + "ninja", 2);
        PlayerPrefs.SetString("ninja" + "AdTime", string.Empty);
        Skin("ninja").watchAd();
        game.ShowOutOfFlowIncentivizedAd();
        Wait(.1f);
        Assert.False(game.watchSkinAdPanel.activeSelf);
        Assert.True(game.skinUnlockedScreen.activeSelf);
        Assert.False(Skin("ninja").isLocked);
    }

    [Fact]
    public void SkinUnlocked_SharesThenShowsNextThenClears()
    {
        // Twenty kills and a best of 2000 earn two skins at start. They are shown one at a time:
        // boxer first, then champion after closing.
        PlayGame(0);
        for (int i = 0; i < 20; i++)
            SaveManager.Instance.AddKill();
        SaveManager.Instance.SetBestScore(2000);
        Launch();
        Wait(.2f);
        Assert.Equal("BOXER", game.unlockedSkinNameText.text);

        game.shareSkinOnFacebook();
        game.shareSkinOnTwitter();
        Assert.True(Logged("Share on Facebook: Hey! Check out #facepunchio ! I've got a new champion !"));
        Assert.True(Logged("Share on Twitter: Hey! Check out #facepunchio ! I've got a new champion !"));

        game.closeSkinUnlockedScreen();
        Wait(.2f);
        Assert.Equal("CHAMPION", game.unlockedSkinNameText.text);
        Assert.Equal("champion", game.unlockedSkinAnimation.Skeleton.skinName);

        // Closing the last one hides the screen and empties the name. Two unlocked skins are
        // counted.
        game.closeSkinUnlockedScreen();
        Assert.False(game.skinUnlockedScreen.activeSelf);
        Assert.Equal(string.Empty, game.unlockedSkinNameText.text);
        Assert.Equal(2, Saved.unlockedSkinCount);
    }

    [Fact]
    public void Social_LikeFollowSubscribe_OpenPageNextButtonSkinAndProperty()
    {
        // Liking opens the Facebook page, turns the button to Twitter and sets the Social user
        // property to F. The facebookCat skin unlocks within 1.5 seconds.
        Assert.True(game.facebookLikeButton.activeSelf);
        game.likeFacebook(1);
        Assert.True(Logged("Open URL: https://www.facebook.com/"));
        Assert.True(game.twitterLikeButton.activeSelf);
        Assert.False(game.facebookLikeButton.activeSelf);
        Assert.Equal("F", Firebase.Analytics.FirebaseAnalytics.userProperties["Social"]);
        Wait(1.5f);
        Assert.False(Skin("facebookCat").isLocked);
        Assert.True(game.skinUnlockedScreen.activeSelf);

        // Each follow adds its letter to the Social property: F, then FT, then FTY.
        game.followTwitter(1);
        Assert.True(Logged("Open URL: https://twitter.com/"));
        Assert.True(game.youtubeButton.activeSelf);
        Assert.Equal("FT", Firebase.Analytics.FirebaseAnalytics.userProperties["Social"]);

        // After YouTube, the button comes back to Facebook. The twitterCat and youtubeCat skins
        // unlock within 1.5 seconds.
        game.SubscribeToYoutube(0);
        Assert.True(Logged("Open URL: https://www.youtube.com/"));
        Assert.True(game.facebookLikeButton.activeSelf);
        Assert.Equal("FTY", Firebase.Analytics.FirebaseAnalytics.userProperties["Social"]);
        Wait(1.5f);
        Assert.False(Skin("twitterCat").isLocked);
        Assert.False(Skin("youtubeCat").isLocked);
    }

    [Fact]
    public void Rate_OpensStoreAndHidesButton_NoClosesPopup()
    {
        // The rate button and popup are turned on by the test itself, so their handlers can be
        // checked from the first start.
        game.rateButton.SetActive(true);
        // Rating opens the store page, hides the button and saves GameRated as 1.
        game.rateGame(true);
        Assert.True(Logged("Open URL: market://details?id="));
        Assert.False(game.rateButton.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));

        game.ratePopUp.SetActive(true);
        game.closeRatePopup();
        Assert.False(game.ratePopUp.activeSelf);
        Assert.True(game.deadScene.activeSelf);
    }

    [Fact]
    public void ShareGameLinkAndShowLeaderboards()
    {
        game.shareGame();
        Assert.True(Logged("Share (Share...): Check out this game I have just found ! #facepunchio https://"));

        // Leaderboards.json was deleted at the start, so Load returns no boards, but the header
        // line is still logged.
        game.getLeaderboard();
        Assert.True(Logged("Leaderboards:"));
    }

    [Fact]
    public void BackButton_ToastThenQuitWithinCooldown()
    {
        // A first back press shows the toast and does not quit.
        Engine.PressKey(KeyCode.Escape);
        Frame();
        Assert.True(Logged("Toast: Press back again to exit"));
        Assert.False(Engine.quit);

        // After 2.5 seconds, a press counts as a first press again, so it does not quit.
        Wait(2.5f);
        Engine.PressKey(KeyCode.Escape);
        Frame();
        Assert.False(Engine.quit);

        // A second press one second after that quits. Application.Quit sets Engine.quit.
        Wait(1);
        Engine.PressKey(KeyCode.Escape);
        Frame();
        Assert.True(Engine.quit);
    }
}
