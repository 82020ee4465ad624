/*
 * Checks the limits and timers that the jobs rest on: when skins unlock, when bests are kept, when
 * the rate, revive and interstitial screens appear, how the skin-ad wait ends, how the leaderboard
 * ranks, and what each skill does. Most tests set a saved best or a score just below and just at
 * or above a limit. They then restart with Launch, or end a game with PlayGame, and read the saved
 * state and the screens.
 */
using System;
using FyberPlugin;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest
{
    /// <summary>
    /// This closes the unlock screens one by one, waiting 0.1 seconds before each so the next one
    /// can appear. It stops when none shows or after 10 tries.
    /// </summary>
    void CloseUnlockedSkins()
    {
        for (int i = 0; i < 10 && game.skinUnlockedScreen.activeSelf; i++)
        {
            Wait(.1f);
            game.closeSkinUnlockedScreen();
        }
    }

    [Fact]
    public void SkinUnlocksAtStart_KillsAtLeast_SurviveTimeAndComboMoreThan()
    {
        // The bests are set after a first game and read at the next start: 5 kills unlock brawler
        // and a combo of 6 unlocks comboKing, while a survive time of 120 leaves survivor locked.
        PlayGame(0);
        SaveManager.Instance.SetBestKill(5);
        SaveManager.Instance.SetBestSurviveTime(120);
        SaveManager.Instance.SetBestMaxCombo(6);
        Launch();
        Wait(.2f);
        Assert.Equal("BRAWLER", game.unlockedSkinNameText.text);
        CloseUnlockedSkins();

        Assert.False(Skin("brawler").isLocked);
        Assert.False(Skin("comboKing").isLocked);
        Assert.True(Skin("survivor").isLocked);
        Assert.True(Skin("champion").isLocked);
    }

    [Fact]
    public void SkinUnlocksAtGameOver_ScoreMoreThan_KillsAtLeast()
    {
        // At 1500 points with 5 kills, brawler unlocks but champion does not.
        Play();
        game.player.AddScore(1500);
        game.playerKillCount = 5;
        Frame();
        Die();
        CloseUnlockedSkins();

        Assert.False(Skin("brawler").isLocked);
        Assert.True(Skin("champion").isLocked);

        // The 1510-point game offers a revive, so the popup is declined first. The champion skin
        // then unlocks.
        PlayGame(1510);
        game.CloseGetPreviousLevelPopup();
        Frame();
        CloseUnlockedSkins();
        Assert.False(Skin("champion").isLocked);
    }

    [Fact]
    public void BestScoresOnlyWhenBeaten()
    {
        // A lower second score replaces the last score but not the best.
        PlayGame(300);
        PlayGame(100);

        Assert.Equal(100, Saved.lastScore);
        Assert.Equal(300, Saved.bestScore);
        Assert.Equal("100", game.lastPlayerScoreText.text);
        Assert.Equal("300", game.bestPlayerScoreText.text);
    }

    [Fact]
    public void RatePopupOnceFromTheThirdSessionAfterALongGoodGame()
    {
        // A long, good first game in the first session gets no popup.
        PlayGame(400, 25);
        Assert.False(game.ratePopUp.activeSelf);

        // Two more launches make this the third session. A 15-second extra time is too short and
        // 300 points too few, so neither game shows the popup.
        Launch();
        Launch();
        PlayGame(400, 15);
        Assert.False(game.ratePopUp.activeSelf);
        PlayGame(300, 25);
        Assert.False(game.ratePopUp.activeSelf);

        // At 400 points and 25 seconds more, the popup shows instead of the results.
        PlayGame(400, 25);
        Assert.True(game.ratePopUp.activeSelf);
        Assert.False(game.deadScene.activeSelf);

        // Once closed, the popup does not return, and the rate button shows instead.
        game.closeRatePopup();
        PlayGame(400, 25);
        Assert.False(game.ratePopUp.activeSelf);
        Assert.True(game.rateButton.activeSelf);
    }

    [Fact]
    public void ReviveOnlyFrom700PointsAfterAFirstGame_AndAnAdNotWatchedToItsEndGoesToResults()
    {
        // The first game never offers a revive, even at 800. After that, 699 gets no offer and 700
        // does.
        PlayGame(800);
        Assert.False(game.getPreviousLevelPopup.activeSelf);

        PlayGame(699);
        Assert.False(game.getPreviousLevelPopup.activeSelf);

        PlayGame(700);
        Assert.True(game.getPreviousLevelPopup.activeSelf);

        // An ad not watched to its end sends the player to the results on the next frame.
        Fyber.watchToEnd = false;
        game.ShowIncentivizedAd();
        Frame();
        Assert.False(game.player.gameObject.activeSelf);
        Assert.True(game.deadScene.activeSelf);
    }

    [Fact]
    public void NoRevivePopupWithoutALoadedAd()
    {
        // Launch again so that the game starts while no ad can load.
        Fyber.fill = false;
        Launch();
        PlayGame(0);
        PlayGame(800);

        Assert.False(game.getPreviousLevelPopup.activeSelf);
        Assert.True(game.deadScene.activeSelf);
    }

    [Fact]
    public void InterstitialAfterGamesLongerThanItsMinimum_NotAgainWithinTheCooldown()
    {
        float minimum = AdManager.Instance.InterstitialMinPlayTime;
        // A game 0.1 seconds short of the minimum gets no interstitial. One at the minimum does,
        // and its results still show.
        PlayGame(0, minimum - .1f);
        Assert.Equal(0, Saved.interstitialCount);

        PlayGame(0, minimum);
        Assert.Equal(1, Saved.interstitialCount);
        Assert.True(game.deadScene.activeSelf);

        // A third game inside the cooldown gets none. After waiting the cooldown, the next game
        // gets the second one.
        PlayGame(0, minimum);
        Assert.Equal(1, Saved.interstitialCount);

        Wait(AdManager.Instance.interstitialCooldown);
        PlayGame(0, minimum);
        Assert.Equal(2, Saved.interstitialCount);
    }

    [Fact]
    public void SkinAdPanel_NoVideoWithoutAnAd_TimerEndsAfter24Hours()
    {
        // With no ad loaded, the waiting panel shows its message and no timer.
        Fyber.fill = false;
        Launch();
        PlayGame(0);
        game.getSkinsScene();
        Skin("ninja").watchAd();
        Assert.True(game.skinAdWaitingPanel.activeSelf);
        Assert.False(game.skinAdCooldownText.gameObject.activeSelf);
        Assert.Equal("There is no video :(\nCheck back soon!", game.skinAdWaitDescriptionText.text);
        game.closeSkinAdPanel();

        Fyber.fill = true;
        AdManager.Instance.RequestRewardedAd();
        // The saved time, in DateTime.ToBinary form, is set to 24 hours less one second ago, so
        // the timer reads 00:00:0 and a few seconds. The test sleeps in real time rather than
        // calling Wait, and the panel turns ready on the next frame.
        PlayerPrefs.SetString("ninja" + "AdTime", DateTime.Now.AddDays(-1).AddSeconds(1).ToBinary().ToString());
        Skin("ninja").watchAd();
        Assert.True(game.skinAdWaitingPanel.activeSelf);
        Assert.Equal("New video is coming in:", game.skinAdWaitDescriptionText.text);
        Assert.StartsWith("00:00:0", game.skinAdCooldownText.text);

        System.Threading.Thread.Sleep(1200);
        Frame();
        Assert.False(game.skinAdWaitingPanel.activeSelf);
        Assert.True(game.skinAdReadyPanel.activeSelf);
    }

    [Fact]
    public void LeaderboardShowsTopThreeAndThePlayersRank()
    {
        Play();
        // The 25 cats other than the player get 1000 to 25000 points, and the player has 15, so
        // the player ranks 26th of 26.
        for (int i = 0; i < 25; i++)
            game.cats[i].score = (i + 1) * 1000;
        game.player.AddScore(15);
        Frame();

        // Rows 0 to 2 hold the top three. Row 3 holds the player's own rank with its marker on,
        // and the leader carries the first-rank cursor.
        Assert.Equal("1. " + game.cats[24].catName, NameRow(0));
        Assert.Equal("2. " + game.cats[23].catName, NameRow(1));
        Assert.Equal("3. " + game.cats[22].catName, NameRow(2));
        Assert.Equal("25000", game.leaderBoard.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("26. facepunch.io", NameRow(3));
        Assert.True(game.leaderBoard.GetChild(3).GetChild(0).gameObject.activeSelf);
        Assert.True(game.cats[24].firstRankCursor.activeSelf);

        // Once the player leads, row 0 is the player and row 3 shows the fourth cat.
        game.player.AddScore(100000);
        Frame();
        Assert.Equal("1. facepunch.io", NameRow(0));
        Assert.True(game.leaderBoard.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.Equal("4. " + game.cats[22].catName, NameRow(3));
        Assert.True(game.player.firstRankCursor.activeSelf);
    }

    [Fact]
    public void EachSkillDoesItsEffect()
    {
        Play();
        Cat player = game.player;
        Cat enemy = game.cats[0];

        // The skin is taken at the index equal to the skill type. The enemy is put back at 100
        // health at the given distance, and 30 pieces are enough for the ultimate.
        void Use(SkinController.SkillType skillType, float enemyDistance = 1)
        {
            enemy.transform.position = player.transform.position + new Vector3(enemyDistance, 0, 0);
            enemy.health = 100;
            player.equippedSkin = game.skinsList[(int)skillType];
            player.ultimatePieceCount = 30;
            game.playerController.UseUltimate();
        }

        player.health = 10;
        Use(SkinController.SkillType.HEALTH);
        Assert.Equal(player.maxHealth, player.health);

        // A double punch takes 20 health. A mega punch takes 10 times bigPunchScaleConstant.
        Use(SkinController.SkillType.DOUBLE_PUNCH);
        Assert.Equal(80, enemy.health);
        Use(SkinController.SkillType.MEGA_PUNCH);
        Assert.Equal(100 - 10 * game.bigPunchScaleConstant, enemy.health);

        game.joyStick.HorizintalAxis.Value = 1;
        player.transform.position = new Vector3(0, 0, 0);
        // A dash moves the player dashDistance along the joystick and leaves an enemy one unit
        // away untouched. From x 45 it stops at x 50 and hits an enemy 4.5 units away for 10.
        Use(SkinController.SkillType.DASH);
        Assert.Equal(new Vector3(game.dashDistance, 0, 0), player.transform.position);
        Assert.Equal(100, enemy.health);
        player.transform.position = new Vector3(45, 0, 0);
        Use(SkinController.SkillType.DASH, 4.5f);
        Assert.Equal(50, player.transform.position.x);
        Assert.Equal(90, enemy.health);

        player.transform.position = new Vector3(0, 0, 0);
        // A sprint covers 15 to 17 units in a second.
        Use(SkinController.SkillType.SPEED);
        Wait(1);
        Assert.InRange(player.transform.position.x, 15, 17);
        game.joyStick.HorizintalAxis.Value = 0;

        // Under rage, two punches take 20.
        Use(SkinController.SkillType.RAGE);
        game.playerController.Attack();
        game.playerController.Attack();
        Assert.Equal(80, enemy.health);

        player.transform.position = new Vector3(-49, -49, 0);
        // An invisible player cannot be hit, and on the next frame the enemy is more than a unit
        // away.
        Use(SkinController.SkillType.INVISIBLE);
        Assert.False(enemy.Hit(1));
        Frame();
        Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) > 1);

        player.health = player.maxHealth;
        // Armor blocks damage until ultimateArmorTime has passed.
        Use(SkinController.SkillType.ARMOR);
        player.TakeDamage(20, enemy);
        Assert.Equal(player.maxHealth, player.health);
        Wait(game.ultimateArmorTime + .1f);
        player.TakeDamage(20, enemy);
        Assert.True(player.health < player.maxHealth);

        // The other cats stand still, so that only the whirlwind punches.
        AIManager.Instance.gameObject.SetActive(false);
        Cat farCat = game.cats[1];
        farCat.transform.position = player.transform.position + new Vector3(0, game.ultimateRange + 6, 0);
        float farHealth = farCat.health;
        // The whirlwind hits a cat inside ultimateRange for 10 on the next frame and again after
        // punchAttackTime. It leaves a cat 6 units beyond the range untouched.
        Use(SkinController.SkillType.SPIN);
        enemy.transform.position = player.transform.position + new Vector3(game.ultimateRange - .5f, 0, 0);
        Frame();
        Assert.Equal(90, enemy.health);
        Wait(game.punchAttackTime + .1f);
        Assert.Equal(80, enemy.health);
        Assert.Equal(farHealth, farCat.health);
    }

    /// <summary>
    /// In a leaderboard row, child 0 is the marker, child 1 the score and child 2 holds the name
    /// text.
    /// </summary>
    string NameRow(int row)
    {
        return game.leaderBoard.GetChild(row).GetChild(2).GetChild(0).GetComponent<UnityEngine.UI.Text>().text;
    }

    [Fact]
    public void StateIsSavedAndLoadedAgain()
    {
        // A game, a best combo, a Facebook like and an unlocked skin are saved, then read back at
        // the next start.
        PlayGame(250);
        SaveManager.Instance.SetBestMaxCombo(4);
        SaveManager.Instance.LikeFacebook();
        Skin("ninja").unlockSkin();
        Launch();

        Assert.Equal(250, Saved.bestScore);
        Assert.Equal(4, Saved.bestMaxCombo);
        Assert.True(Saved.facebookLiked);
        Assert.False(Saved.isFirstPlay);
        Assert.False(Skin("ninja").isLocked);
        Assert.False(Skin("defaultSkin").isLocked);
        Assert.True(Skin("boxer").isLocked);
        // With Facebook already liked, the Twitter button shows at start.
        Assert.True(game.twitterLikeButton.activeSelf);
        Assert.False(game.facebookLikeButton.activeSelf);
        Assert.Equal("x4", game.bestMaxComboText.text);
    }
}
