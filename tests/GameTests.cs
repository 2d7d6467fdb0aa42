/*
 * End-to-end xUnit tests drive the game only through Host.Command strings ("wait", "tap", "click",
 * "show"), then check the console text, the active scene, object positions and the saved profile.
 * The constructor points the data folder at a fresh temp directory, captures Console output and
 * starts the host; Dispose resets the static Engine and deletes the folder. Tests share static
 * state (Console, Engine, Time), so parallel runs are disabled. Run returns only the output its
 * own commands wrote, and NewRun simulates a restart of the program.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the host on a fresh world, with its own profile folder, and types what a player types.
public class GameTests : IDisposable
{
    /// <summary>
    /// Script that clears level 1 with three stars; waits are in seconds of game time, and its five
    /// "click OK" steps answer the five tutorial boxes in the order
    /// TutorialPausesForItsFiveInstructionsInTurn expects.
    /// </summary>
    static readonly string[] ClearLevel1 = { "click OK", "tap", "wait 0.3", "click OK", "wait 0.5", "click OK", "wait 1.9",
        "tap", "wait 2", "click OK", "wait 4", "click OK", "wait 2" };
    /// <summary>
    /// Start the run, jump 2.45 s later, then wait for the finish; several tests expect this timing
    /// to collect all three stars.
    /// </summary>
    static readonly string[] ClearLevel2 = { "tap", "wait 2.45", "tap", "wait 7" };
    /// <summary>
    /// Collects every Console line, including the host's "scene:", "[audio]" and "[analytics]"
    /// lines, from construction on.
    /// </summary>
    readonly StringWriter console = new StringWriter();
    /// <summary>
    /// A random folder per test instance, removed with all its contents in Dispose.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public GameTests()
    {
        // Set before the host starts, so anything that reads persistentDataPath from then on sees
        // this test's folder.
        Application.persistentDataPath = folder;
        // Redirected before Host.Start so the boot output is captured too; the boot test reads it
        // from the very start.
        Console.SetOut(console);
        NewRun();
    }

    public void Dispose()
    {
        // Clears the engine's static world so the next test's constructor starts empty.
        Engine.Reset();
        Directory.Delete(folder, true);
    }

    // As a new start of the program: nothing kept in memory, the profile read back from its file.
    void NewRun()
    {
        // The private static profile cache is nulled by reflection before Host.Start, so the
        // host's first load goes to the file.
        typeof(ProfileController).GetField("profileLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Start();
    }

    string Run(params string[] commands)
    {
        // Output is sliced by length: if 120 characters were captured before, Substring(120) keeps
        // only what these commands wrote.
        int start = console.GetStringBuilder().Length;
        foreach (string command in commands) Host.Command(command);
        return console.ToString().Substring(start);
    }

    string ToLevel(int level)
    {
        // Level 2 stays disabled on a fresh board, so level 1 is first marked cleared, here with 0
        // stars.
        if (level == 2) ProfileController.LoadData().ClearStage(1, 0);
        // Four seconds take the boot through Intro and Credits to the Menu; then Play opens
        // Selection and the number picks the level.
        return Run("wait 4", "click Play", "click " + level);
    }

    static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    static GameObject Find(string name)
    {
        // First live object with that name, or null when there is none.
        return Engine.Objects.FirstOrDefault(o => o.name == name);
    }

    static int Count(string text, string pattern)
    {
        // Counts literal matches; escaping keeps the brackets in "[audio] jump" from being read as
        // a character class.
        return Regex.Matches(text, Regex.Escape(pattern)).Count;
    }

    [Fact]
    public void BootPlaysTheIntroThenShowsTheCreditsThenTheMenu()
    {
        // Includes the constructor's boot output, which no Run call returned.
        string boot = console.ToString() + Run("wait 4");

        Assert.Matches(@"^scene: Intro\n\[audio\] intro\nscene: Credits\nscene: Menu\n", boot);
        Assert.Equal(GameState.MAIN_MENU, GameManager.Instance.gameState);
    }

    [Fact]
    public void MenuButtonsLeadToTheirScenesAndBackAndQuitEndsTheProgram()
    {
        string menu = Run("wait 4");
        Assert.Contains("[audio] menu", menu);
        // A fresh profile has 10 lives and 3 flying cats.
        Assert.Contains("[analytics] sceneLoad sceneName=Menu sceneNumber=2 hasUnlimitedLives=False lives=10 flyingCats=3", menu);

        // Each pair is a menu button and the scene it must open; Back must then return to Menu.
        foreach (string[] pair in new[] { new[] { "Play", "Selection" }, new[] { "Settings", "Settings" }, new[] { "Store", "Store" } })
        {
            Run("click " + pair[0]);
            Assert.Equal(pair[1], Scene);
            Run("click Back");
            Assert.Equal("Menu", Scene);
        }
        // After Quit the host's command answers false.
        Assert.False(Host.Command("click Quit"));
    }

    [Fact]
    public void BoardOpensTheLevelsThatTheProfileAllowsWithTheirStars()
    {
        Run("wait 4", "click Play");
        string board = Run("show");
        // On a fresh profile only level 1 is enabled.
        Assert.Contains("Level(Clone) \"1\" [button]\n    Level(Clone) \"2\" [button, disabled]\n", board);
        Assert.Contains("LivesCounter \"x10\"\n  FlyingCatsCounter \"x3\"\n", board);
        Assert.DoesNotContain("PremiumFeatures", board);

        // Two stars on level 1 appear as two Star children and enable level 2; Back and Play
        // rebuild the board.
        ProfileController.LoadData().ClearStage(1, 2);
        board = Run("click Back", "click Play", "show");
        Assert.Contains("\"1\" [button]\n      Star\n      Star\n    Level(Clone) \"2\" [button]\n", board);
        // The pattern accepts any countdown from 1:20 to 1:39.
        Assert.Matches("PremiumFeatures\n    NextLifeIn \"1:[23][0-9]\"", Run("click Lives", "show"));

        Assert.Contains("[analytics] levelLoaded level=2 hasUnlimitedLives=False lives=10", Run("click 2"));
        Assert.Equal("Level2", Scene);
    }

    [Fact]
    public void StartingALevelCostsALifeAndClearingItGivesItBack()
    {
        ToLevel(2);
        // Entering the level took one of the 10 lives.
        Assert.Equal(9, ProfileController.LoadData().LivesRemaining);

        Run(ClearLevel2);

        // Clearing the level gives that life back.
        Assert.Equal(10, ProfileController.LoadData().LivesRemaining);
    }

    [Fact]
    public void CatTurnsAtTheWallJumpsOnlyFromTheGroundAndIsThrownByTheSpring()
    {
        ToLevel(2);
        Transform cat = GameObject.FindGameObjectWithTag("Player").transform;
        float spikes = Find("MovingSpikes").transform.position.y;
        // Before the first tap the timer reads 10 and the cat stays at x 0, yet the spikes already
        // move.
        Assert.Contains("Time \"10\"", Run("wait 1", "show"));
        Assert.Equal(0f, cat.position.x);
        Assert.NotEqual(spikes, Find("MovingSpikes").transform.position.y);
        Transform view = Camera.main.transform;
        Vector3 still = view.position;
        // With the follow script off only RandomShake moves the camera, so the camera must be back
        // at its start within 1e-4 after 0.6 s.
        view.GetComponent<CameraController>().enabled = false;
        view.GetComponent<RandomShake>().PlayShake();
        Run("wait 0.6");
        Assert.InRange((view.position - still).magnitude, 0, 1e-4f);
        view.GetComponent<CameraController>().enabled = true;

        // After the start tap the cat reaches the wall and turns back, so its sprite is flipped
        // and its x lies between 4.1 and 6.4, with running dust playing.
        Assert.Contains("Time \"8\"", Run("tap", "wait 2.35", "show"));
        Assert.True(cat.GetComponent<SpriteRenderer>().flipX);
        Assert.InRange(cat.position.x, 4.1f, 6.4f);
        Assert.True(cat.GetComponentInChildren<ParticleSystem>().isPlaying);

        // Two taps give one jump sound because the second comes in the air; the running dust stops
        // while airborne.
        Assert.Equal(1, Count(Run("tap", "tap"), "[audio] jump"));
        Assert.False(cat.GetComponentInChildren<ParticleSystem>().isPlaying);
        // Landing spawns LandingDust, and one star is collected along the way.
        string landing = Run("wait 1.7", "show");
        Assert.Contains("LandingDust(Clone)", landing);
        Assert.Equal(1, Count(landing, "[audio] star"));

        // The spring throws the cat to a height of 5 to 8, and all three stars are collected by
        // now.
        Assert.Contains("[audio] spring", Run("wait 2"));
        Assert.InRange(cat.position.y, 5, 8);
        Assert.Equal(3, GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>().Stars);
        // The camera keeps within 2 units of the cat in x, and the background sits at exactly half
        // the cat's x.
        Assert.InRange(Camera.main.transform.position.x - cat.position.x, -2, 2);
        Assert.Equal(cat.position.x * 0.5f, Find("Background").transform.position.x);
    }

    [Fact]
    public void FinishShowsTheStarsSavesProgressAndNextLeadsToTheEnd()
    {
        ToLevel(2);
        string finish = Run(ClearLevel2.Concat(new[] { "show" }).ToArray());
        // Three stars show Confetti right after the star count.
        Assert.Contains("FinishDialog(Clone)\n      StarCount \"x3\"\n      Confetti\n", finish);

        // Next opens End, which returns to the Menu within 2 s.
        Assert.StartsWith("scene: End\n", Run("click Next"));
        Assert.Contains("scene: Menu", Run("wait 2"));

        // A restart reads the saved file: level 2 keeps 3 stars and level 3 is unlocked.
        NewRun();
        Profile saved = ProfileController.LoadData();
        Assert.Equal(3, saved.MyProgress[2].StarsCount());
        Assert.True(saved.MyProgress[3].IsUnlocked());
    }

    [Fact]
    public void FinishWithFewerStarsHasNoConfettiAndKeepsTheBestStars()
    {
        ToLevel(2);
        // A best of 3 stars is stored first, so the weaker run below must not lower it.
        ProfileController.LoadData().ClearStage(2, 3);

        // Jumping at 1.95 s instead of 2.45 s misses one star, so the dialog shows x2 and Retry,
        // with no Confetti.
        string finish = Run("tap", "wait 1.95", "tap", "wait 7.5", "show");

        Assert.Contains("StarCount \"x2\"\n      Retry", finish);
        Assert.Equal(3, ProfileController.LoadData().MyProgress[2].StarsCount());
    }

    [Fact]
    public void SpikesKillTheCatAndTheLevelRestartsAfterTheTimeout()
    {
        ToLevel(2);

        // Without a jump the cat runs into the spikes within 3 s.
        string death = Run("tap", "wait 3");

        // The death sound comes right before the gameOver event, and the cat object is destroyed
        // while the scene stays Level2.
        Assert.Contains("[audio] dead\n[analytics] gameOver", death);
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Assert.Equal("Level2", Scene);
        Assert.Contains("scene: Level2", Run("wait 2"));
        // 8 = 10 less one life for the first start and one for the restart after the timeout.
        Assert.Equal(8, ProfileController.LoadData().LivesRemaining);
    }

    [Fact]
    public void RunningOutOfTimeKillsTheCat()
    {
        ToLevel(2);
        Run("tap");
        PlayManager play = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        // The private timer is set to 0.3 s by reflection, so a 0.4 s wait runs it out and the
        // event logs a negative timeLeft.
        typeof(PlayManager).GetField("timeleft", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(play, 0.3f);

        Assert.Contains("[analytics] gameOver timeLeft=-", Run("wait 0.4"));
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
    }

    [Fact]
    public void PauseStopsTheGameAndItsMenuResumesRestartsOrLeaves()
    {
        ToLevel(2);
        Transform cat = GameObject.FindGameObjectWithTag("Player").transform;
        // Pausing right after the start tap must freeze the cat through the next second.
        Run("tap", "click Pause");
        float x = cat.position.x;
        Assert.Contains("PauseMenu\n      Resume \"Resume\" [button]", Run("wait 1", "show"));
        Assert.Equal(x, cat.position.x);

        Run("click Resume");
        Assert.NotEqual(x, cat.position.x);
        // Retry and Menu from the pause menu must both set timeScale back to 1.
        Assert.Contains("scene: Level2", Run("click Pause", "click Retry"));
        Assert.Equal(1f, Time.timeScale);
        Run("click Pause", "click Menu");
        Assert.Equal("Menu", Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void FlyingCatButtonSpendsACatAndTheCatJumpsInTheAir()
    {
        ToLevel(2);
        // Once the run has started, the Flying cat button is no longer shown.
        Assert.DoesNotContain("Flying cat", Run("tap", "wait 1.2", "show"));

        // After Retry the button is used before the start tap, then the second tap jumps.
        Run("click Pause", "click Retry", "click Flying cat", "tap", "wait 0.3");
        // A third tap in the air still jumps, so two jump sounds are heard, and the cats drop from
        // 3 to 2.
        Assert.Equal(2, Count(Run("tap", "wait 0.3", "tap"), "[audio] jump"));
        Assert.Equal(2, ProfileController.LoadData().FlyingCatsAvailable);

        // Two more removals leave 0 cats, and the button is then hidden.
        ProfileController.LoadData().RemoveFlyingCat();
        ProfileController.LoadData().RemoveFlyingCat();
        Assert.DoesNotContain("Flying cat", Run("click Pause", "click Retry", "show"));
    }

    [Fact]
    public void TutorialPausesForItsFiveInstructionsInTurn()
    {
        ToLevel(1);
        GameObject box = Find("Tutorial");
        string said = "";
        foreach (string command in ClearLevel1)
        {
            if (command != "click OK")
            {
                Run(command);
                continue;
            }
            // Before each OK the game is frozen at timeScale 0; after it the box is hidden and
            // time runs again.
            Assert.Equal(0f, Time.timeScale);
            said += box.GetComponent<Text>().text + "|";
            Run(command);
            Assert.False(box.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }
        Assert.Equal("The cat runs alone. Tap to start the run!|Tap again to jump|If the cat collides, it will run to the other side|"
            + "All levels have 3 stars, find'em all!|If you run out of time, you'll have to start again|", said);
        // The tutorial script also collects all three stars.
        Assert.Contains("StarCount \"x3\"", Run("show"));
    }

    [Fact]
    public void SoundTogglesWithItsIconAndResetNeedsAConfirmation()
    {
        // One cleared stage makes the later reset visible, as stagesOnProfile=0 and an empty
        // MyProgress.
        ProfileController.LoadData().ClearStage(1, 3);
        Run("wait 4", "click Settings");
        Assert.Contains("Sound \"Sound\" [button] [sound-on]", Run("show"));
        // While muted the icon shows sound-off, and leaving Settings and opening the board play no
        // sound.
        string muted = Run("click Sound", "show", "click Back", "click Play");
        Assert.Contains("[sound-off]", muted);
        Assert.DoesNotContain("[audio]", muted);

        // Sound is switched back on, so the button click is heard again.
        Assert.Contains("[audio] click", Run("click Back", "click Settings", "click Sound", "click Back", "click Settings"));
        // Yes exists only after Reset asks for confirmation; before that the host reports no such
        // button.
        Assert.Contains("no button \"Yes\"", Run("click Yes"));
        Assert.Contains("[analytics] profileRestarted hasUnlimitedLives=False lives=10 flyingCats=3 stagesOnProfile=0", Run("click Reset", "click Yes"));
        NewRun();
        Assert.Empty(ProfileController.LoadData().MyProgress);
    }

    [Fact]
    public void StoreAnswersUnpaidAndOnlyProcessPurchaseGrants()
    {
        Run("wait 4", "click Store");
        // Five buttons, but only the four purchases log purchaseFail, since the store declines
        // each; the profile stays unchanged.
        string tries = Run("click 1 flying cat", "click 5 flying cats", "click 10 flying cats", "click Unlimited lives", "click Restore");
        Assert.Equal(4, Count(tries, "[analytics] purchaseFail"));
        Assert.Equal(3, ProfileController.LoadData().FlyingCatsAvailable);
        Assert.False(ProfileController.LoadData().HasUnlimitedLives);

        // ProcessPurchase is called directly, the only way a purchase is granted here.
        Purchaser purchaser = Find("Purchaser").GetComponent<Purchaser>();
        string[] products = { Purchaser.kProductIDFlyingCatOne, Purchaser.kProductIDFlyingCatFive, Purchaser.kProductIDFlyingCatTen };
        // Running totals from 3 cats: 3+1=4, 4+5=9, 9+10=19.
        int[] cats = { 4, 9, 19 };
        for (int i = 0; i < 3; i++)
        {
            purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(products[i], ProductType.Consumable))));
            Assert.Equal(cats[i], ProfileController.LoadData().FlyingCatsAvailable);
            // Each grant shows a confirmation that OK closes before the next.
            Assert.Contains("Confirmation \"Thank you for your purchase!\"", Run("show", "click OK"));
        }
        purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(Purchaser.kProductIDUnlimitedLives, ProductType.NonConsumable))));

        string granted = Run("wait 1", "show");
        // The whole console is searched, since ProcessPurchase ran outside any Run call and its
        // output is in no Run result.
        Assert.Contains("[analytics] purchaseSuccess product=lanvara.unlimited.lives hasUnlimitedLivesBefore=True", console.ToString());
        Assert.Contains("Unlimited lives \"Unlimited lives\" [button, disabled]", granted);
        Assert.Contains("LivesCounter \"x99\"", granted);
    }

    [Fact]
    public void ProgressLivesAndCatsAreKeptForTheNextRun()
    {
        ToLevel(2);
        // Spends a flying cat before the restart; with the life spent on entering, the board must
        // then show 9 lives and 2 cats.
        Run("click Flying cat");

        NewRun();
        string board = Run("wait 4", "click Play", "show");

        Assert.Contains("Level(Clone) \"2\" [button]", board);
        Assert.Contains("LivesCounter \"x9\"\n  FlyingCatsCounter \"x2\"", board);
    }

    [Fact]
    public void EachSceneHasItsMusicAndTheGameItsSounds()
    {
        ToLevel(2);
        string play = Run(ClearLevel2);

        // Clearing level 2 plays three stars, one jump, two fish, a spring and the finish, in
        // exactly this order.
        Assert.Equal("[audio] star,[audio] jump,[audio] star,[audio] fish,[audio] spring,[audio] star,[audio] fish,[audio] finish",
            string.Join(",", play.Split('\n').Where(l => l.StartsWith("[audio]"))));
        AudioSource music = AudioManager.Instance.GetComponent<AudioSource>();
        // While the finish dialog is up the music is lowered; it is back at full volume on the
        // Menu.
        Assert.True(music.volume < 1);
        Assert.Contains("[audio] menu", Run("click Next", "wait 2"));
        Assert.Equal(1f, music.volume);
        Assert.Contains("[audio] game", Run("click Play", "click 1"));
    }

    [Fact]
    public void LivesComeBackOneEvery90SecondsUpToTen()
    {
        Profile profile = ProfileController.LoadData();
        FieldInfo stamp = typeof(Profile).GetField("lastTimeStamp", BindingFlags.NonPublic | BindingFlags.Instance);
        // Ten removals leave no life, so CanPlay is false.
        for (int i = 0; i < 10; i++) profile.RemoveALife();
        Assert.False(profile.CanPlay());

        // 185 s ago: 185 / 90 gives 2 lives with 5 s over, so the next comes in about 90 - 5 = 85
        // s, less the time the test takes.
        stamp.SetValue(profile, DateTime.Now.AddSeconds(-185));
        Assert.Equal(2, profile.RecalculateRemainingLives());
        Assert.InRange(profile.timeleft, 80, 85);
        // An hour gives 3600 / 90 = 40 lives, capped at 10.
        stamp.SetValue(profile, DateTime.Now.AddHours(-1));
        Assert.Equal(10, profile.RecalculateRemainingLives());
    }

    [Fact]
    public void WithNoLivesLeftNoLevelStarts()
    {
        Profile profile = ProfileController.LoadData();
        // Nine removals leave one life, and entering level 1 spends it.
        for (int i = 0; i < 9; i++) profile.RemoveALife();
        ToLevel(1);

        // OK closes the first tutorial box; with no lives left, Retry leads to the Menu instead of
        // restarting the level.
        Run("click OK", "click Pause", "click Retry", "wait 0.1");
        Assert.Equal("Menu", Scene);
        // Choosing a level with no lives leaves the player on Selection.
        Run("click Play", "click 1");
        Assert.Equal("Selection", Scene);
    }
}
