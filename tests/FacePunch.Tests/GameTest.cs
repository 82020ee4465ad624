using System;
using System.IO;
using FyberPlugin;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a new phone: nothing saved, empty leaderboards, the example's scene loaded, the engine's frames at 60 a second.
public abstract class GameTest : IDisposable
{
    protected GameManager game;

    /// <summary>
    /// Order matters: the engine, saved data and Fyber's static flags are wiped before Launch reads
    /// them.
    /// </summary>
    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        File.Delete("Leaderboards.json");
        Fyber.fill = true;
        Fyber.watchToEnd = true;
        Launch();
    }

    public void Dispose()
    {
        // Any error the engine logged during the test fails it.
        Assert.Empty(Engine.errors);
        Engine.Reset();
    }

    // Starts the game again with what is saved.
    protected void Launch()
    {
        Engine.Reset();
        game = Scene.Build();
        Engine.Load();
        Frame();
    }

    protected void Frame()
    {
        Engine.Frame(Program.FrameTime);
    }

    protected void Wait(float seconds)
    {
        // Runs whole frames only: at 60 a second, Wait(1) is about 60 frames and Wait(.1f) about
        // 6.
        for (float time = 0; time < seconds; time += Program.FrameTime)
            Frame();
    }

    protected SaveState Saved
    {
        get { return SaveManager.Instance.state; }
    }

    protected SkinController Skin(string skinName)
    {
        return game.skinsList.Find(x => x.skinName == skinName);
    }

    // Play, through the tutorial the first time; the player starts in a corner where no piece lies, so that its score stays as set.
    protected void Play()
    {
        game.ClickedPlayButton("Test");

        if (game.tutorialScene.activeSelf)
            game.CloseTutorial();
        game.player.transform.position = new Vector3(-49, -49, 0);
        Frame();
    }

    // A punch of another cat takes the player's last health.
    protected void Die()
    {
        // The tests expect the game over screens within the 1.2 s that follow.
        game.player.TakeDamage(game.player.health, game.cats[0]);
        Wait(1.2f);
    }

    // A game that ends at that score, after that many seconds more.
    protected void PlayGame(int score, float seconds = 0)
    {
        Play();
        game.player.AddScore(score);
        Frame();
        game.playerDieTime += seconds;
        Die();
    }

    protected bool Logged(string text)
    {
        return Engine.log.Exists(x => x.Contains(text));
    }
}
