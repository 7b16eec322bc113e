/*
 * Runs xUnit tests that drive the game through Host with the same text commands a player script
 * would type (tap, hold, wait, tilt, relaunch). Each test checks what the game printed to the
 * console, what it saved in PlayerPrefs and which objects Engine.Objects holds. Every test's
 * constructor points PlayerPrefs at a fresh temp file, clears the proxy and ad-result variables,
 * resets the store's paid flag and the tilt, seeds Random and launches, and Dispose deletes the
 * file. Run slices the captured console text so a caller sees only what its own commands printed.
 * Console redirection, environment variables and static fields are shared by the whole process, so
 * parallel runs are switched off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's app anew with a PlayerPrefs file of its own and types the
/// example's commands; "relaunch" quits the app and starts it again.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the game writes to Console and only grows, so Run measures its length to
    /// find one batch's own output.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// A random file name per test instance keeps saved coins, unlocks and toggles from carrying
    /// over between tests.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    public GameTests()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        // Cleared so that only a test that sets them sees a proxy or a forced ad result.
        Environment.SetEnvironmentVariable("http_proxy", null);
        Environment.SetEnvironmentVariable("ADS_RESULT", null);
        // Static, so a previous test may have left it true; the store answers unpaid until a test
        // sets it.
        AndroidInAppPurchaseManager.answerPaid = false;
        Input.acceleration = Vector3.zero;
        // A fixed seed makes anything drawn from UnityEngine.Random come out the same on every
        // run.
        Random.InitState(7);
        // Must come before Launch so the launch messages land in output, where the settings test
        // reads them.
        Console.SetOut(output);
        Host.Launch();
    }

    public void Dispose() => File.Delete(prefs);

    string Run(params string[] commands)
    {
        // Start offset: if 500 characters were captured before, the returned text starts at
        // character 500 and covers only this call's commands.
        int from = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            if (command == "relaunch")
            {
                // Quitting first means the next Launch starts from what was saved in the prefs
                // file, which the tests of saved coins and settings rely on.
                Application.Quit();
                Host.Launch();
            }
            else
            {
                Host.Command(command);
            }
        }
        return output.ToString().Substring(from);
    }

    /// <summary>
    /// Steers right for half a second, then waits 40 seconds; the tests treat the run as over
    /// afterwards and read the result screen.
    /// </summary>
    string Crash() => Run("hold Right 0.5", "wait 40");

    /// <summary>
    /// The rating pays 2000 and each rewarded ad 250, so 2000 + 12 × 250 = 5000, the amount the
    /// muscle car unlock spends.
    /// </summary>
    void Earn5000()
    {
        Run("tap RateRewarded");
        for (int i = 0; i < 12; i++) Run("tap RewardedAd");
    }

    static GameObject Named(string name) => Engine.Objects.First(g => g.name == name);
    static string Shown(string name) => Named(name).GetComponent<Text>().text;
    /// <summary>
    /// Takes the text before the first space, so a label starting "75 " gives 75.
    /// </summary>
    static int Kmh => int.Parse(Shown("Speed").Split(' ')[0]);
    /// <summary>
    /// Reads the saved balance, not the label, so it reflects what a relaunch would load.
    /// </summary>
    static int Coins => PlayerPrefs.GetInt("Coin");
    static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    static List<Transform> Cars => Engine.Objects.Where(g => g.tag == "Car").Select(g => g.transform).ToList();
    static GroundBlock[] Blocks => Engine.Objects.Select(g => g.GetComponent<GroundBlock>()).Where(b => b != null).ToArray();
    static bool Playing(string name) => Named(name).GetComponent<AudioSource>().isPlaying;
    /// <summary>
    /// Tolerance of 0.15 either side: Near(-2, x) passes for x from -2.15 to -1.85.
    /// </summary>
    static void Near(double expected, double actual) => Assert.InRange(actual, expected - 0.15, expected + 0.15);

    /// <summary>
    /// Direct children only; with activeOnly, inactive children are skipped, so for a roadside slot
    /// it yields the prop actually shown.
    /// </summary>
    static IEnumerable<GameObject> Children(Component parent, bool activeOnly = false) =>
        Engine.Objects.Where(g => g.transform.parent == parent.transform && (g.activeSelf || !activeOnly));

    /// <summary>Traffic cars grouped into rows: a row's cars lie within 15 units along the road, rows 50 apart.</summary>
    static List<List<Transform>> Rows()
    {
        var rows = new List<List<Transform>>();
        foreach (Transform car in Cars.OrderBy(c => c.position.z))
        {
            // Cars are sorted by z, so a gap of more than 20 from the current row's last car
            // starts a new row: z 300, 310, 360 gives {300, 310} and {360}.
            if (rows.Count == 0 || car.position.z - rows[^1][^1].position.z > 20) rows.Add(new List<Transform>());
            rows[^1].Add(car);
        }
        return rows;
    }

    [Fact]
    public void MenuStartsAndLevel1Drives()
    {
        Assert.Contains("level 1", Run("tap Play", "wait 3"));
        // 75 is the cruising speed the car settles back to after any push.
        Assert.Equal(75, Kmh);
        Run("hold Up 3");
        Assert.True(Kmh > 100);
        // Shortly after release the speed is still falling, so it lies between cruising and
        // boosted.
        Run("wait 0.2");
        Assert.InRange(Kmh, 80, 110);
        Run("wait 5");
        Assert.Equal(75, Kmh);
    }

    [Fact]
    public void MenuShowsAndSavesTheSettingsThatTheRoadReads()
    {
        // These service lines were printed by the constructor's launch, so they are read from the
        // whole capture rather than from Run.
        string opened = output.ToString();
        foreach (string shown in new[] { "Coins: You have: 0", "PlayGames: SIGN_IN_REQUIRED", "Billing set up", "AdMob: SMART_BANNER banner", "Unity Ads: set up" })
        {
            Assert.Contains(shown, opened);
        }
        Assert.True(Named("LockSnowyDay").activeSelf && Named("LockMuscleCar").activeSelf);
        Assert.False(Named("SnowyDay").GetComponent<Button>().interactable || Named("MuscleCar").GetComponent<Button>().interactable);

        // ControlType cycles: two taps return to BUTTONS, a third switches to TILT, which must
        // survive the relaunch.
        Run("tap Sound", "tap Music", "tap ControlType", "tap ControlType");
        Assert.Equal("BUTTONS", Shown("ControlLabel"));
        Run("tap ControlType", "relaunch");
        Assert.False(Named("Sound").GetComponent<Toggle>().isOn || Named("Music").GetComponent<Toggle>().isOn);
        Assert.Equal("TILT", Shown("ControlLabel"));

        string road = Run("tap Play");
        Assert.Equal(GameSettings.ControlType.Accelerometer, Named("GamePlay").GetComponent<GameSettings>().controlType);
        // With sound and music switched off, starting the road must not play any sound.
        Assert.DoesNotContain("sound plays", road);
    }

    [Fact]
    public void CoinsFromAdsAndRatingUnlockTheMuscleCarAndAreSaved()
    {
        Assert.Contains("SnowyDay can't be tapped", Run("tap SnowyDay"));
        // The rating reward pays 2000 once; afterwards the button stays disabled, also after a
        // relaunch.
        Assert.Contains("Open URL: market://details", Run("tap RateRewarded"));
        Assert.Equal(2000, Coins);
        Assert.Contains("RateRewarded can't be tapped", Run("tap RateRewarded"));
        // A Skipped ad result pays nothing; the variable is cleared again before the paid run.
        Environment.SetEnvironmentVariable("ADS_RESULT", "Skipped");
        Run("tap RewardedAd");
        Assert.Equal(2000, Coins);
        Environment.SetEnvironmentVariable("ADS_RESULT", null);
        Assert.Contains("Unity Ads: ad shown", Run("tap RewardedAd"));
        Assert.Equal(2250, Coins);
        // Eleven more ads bring 2250 to 5000.
        for (int i = 0; i < 11; i++) Run("tap RewardedAd");
        Assert.Contains("Open URL: market://details", Run("tap Rate"));
        Assert.Contains("Play Games: show leaderboard", Run("tap Leaderboards"));
        Run("tap Exit");
        Assert.True(Engine.quit);

        // The balance printed at launch proves the coins were saved before Exit.
        Assert.Contains("Coins: You have: 5000", Run("relaunch"));
        Assert.False(Named("RateRewarded").GetComponent<Button>().interactable);
        Run("tap LockMuscleCar");
        // The unlock spends the whole 5000.
        Assert.Equal("0", Shown("Coins"));
        Run("relaunch");
        Assert.Equal(0, Coins);
        Assert.False(Named("LockMuscleCar").activeSelf);
        Run("tap MuscleCar");
        Assert.Equal("MuscleCar(Clone)", Player.name);
    }

    [Fact]
    public void StoreAnswersUnpaidAndOnlyAPaidPurchaseUnlocks()
    {
        Assert.Contains("Dialog: Product Purchase Failed", Run("tap LockSnowyDay"));
        Assert.True(Named("LockSnowyDay").activeSelf);
        // With the static flag set, the store answers paid and the lock goes away.
        AndroidInAppPurchaseManager.answerPaid = true;
        Run("tap LockSnowyDay");
        Assert.False(Named("LockSnowyDay").activeSelf);
        Assert.Contains("level 2", Run("tap SnowyDay"));
    }

    [Fact]
    public void PromoFromTheServerShowsOnceALaunch()
    {
        // Walks up from the test binary's folder until it finds one that holds a stubs directory.
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
        var start = new ProcessStartInfo("python3", Path.Combine(root, "stubs", "promo-ads", "server.py")) { RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process server = Process.Start(start))
        {
            // The stub server's first stdout line becomes the proxy, so the game's HTTP requests
            // reach it.
            Environment.SetEnvironmentVariable("http_proxy", server.StandardOutput.ReadLine());
            try
            {
                // The promo is fetched at launch, so the app is relaunched after the proxy is set.
                Assert.Contains("AdImage: picture 64x32", Run("relaunch", "wait 0.1"));
                Assert.Contains("Open URL: https://www.promo-ads.example/first-game", Run("tap AdAccept"));
                Assert.Null(GameObject.Find("AdImage"));
                Run("tap Play");
                Crash();
                // Going back to the menu within the same launch must not show the promo again.
                Run("tap Exit", "wait 0.1");
                Assert.Null(GameObject.Find("AdImage"));
                Assert.Contains("AdImage: picture", Run("relaunch", "wait 0.1"));
                Run("tap AdReject");
                Assert.Null(GameObject.Find("AdImage"));
            }
            finally
            {
                // Killed in finally so a failed assert does not leave the server running.
                server.Kill();
            }
        }
        // With the server gone the request fails and its message is printed, yet the menu still
        // shows the coin balance.
        string offline = Run("relaunch", "wait 0.1");
        Assert.Contains("WWW http://www.promo-ads.example/LandscapeAndroid.json: ", offline);
        Assert.Contains("Coins: You have: 0", offline);
    }

    [Fact]
    public void RoadStartsWithTheChosenCarAndTwoFurnishedBlocks()
    {
        Run("tap Car");
        Assert.Equal("Car(Clone)", Player.name);
        // Two blocks, at z 0 and 200.
        Assert.Equal(new[] { 0f, 200f }, Blocks.Select(b => b.transform.position.z));
        foreach (GroundBlock block in Blocks)
        {
            Assert.Equal(3, Children(block).Count(g => g.name.StartsWith("AsphaltBlock")));
            // Every slot that may not be empty holds exactly one active prop.
            Assert.All(block.GetComponentsInChildren<EnvironmentPosition>().Where(e => !e.canBeEmpty), e => Assert.Single(Children(e, true)));
        }
    }

    [Fact]
    public void ButtonsChangeSpeedSteerAndEnginePitch()
    {
        Run("tap Play");
        // Braking gives pitch 0.6, cruising 1.0 and accelerating 1.5.
        Assert.Contains("Car(Clone): pitch 0.6", Run("hold Down 3"));
        Assert.InRange(Kmh, 30, 74);
        Assert.Contains("Car(Clone): pitch 1.0", Run("wait 3"));
        Assert.Equal(75, Kmh);
        Assert.Contains("Car(Clone): pitch 1.5", Run("hold Up 1"));
        // Left for 0.4 seconds moves the car to about -2, and right for the same time brings it
        // back to 0.
        Run("hold Left 0.4");
        Near(-2, Player.position.x);
        Run("hold Right 0.4");
        Near(0, Player.position.x);

        ControlButton up = Named("Up").GetComponent<ControlButton>();
        // The button's handlers are called directly: pointer down starts accelerating, and leaving
        // the button counts as release.
        up.OnPointerDown(new PointerEventData());
        Run("wait 3");
        Assert.True(Kmh > 100);
        up.OnPointerExit(new PointerEventData());
        Run("wait 3");
        Assert.Equal(75, Kmh);
    }

    [Fact]
    public void TiltSteersInBandsAndTheScreenButtonsDoNot()
    {
        // In tilt mode, holding the Right button must not move the car.
        Run("tap ControlType", "tap Play", "hold Right 1");
        Near(0, Player.position.x);
        // Tilt 0.15 moves the car to 1.25 and -0.5 to -1.25; 0.05 leaves it where it is.
        Run("tilt 0.15", "wait 1");
        Near(1.25, Player.position.x);
        Run("tilt -0.5", "wait 1");
        Near(-1.25, Player.position.x);
        Run("tilt 0.05", "wait 1");
        Near(-1.25, Player.position.x);
    }

    [Fact]
    public void BlockLeftBehindJumpsAheadWithNewRoadside()
    {
        Run("tap Play");
        GroundBlock first = Blocks[0];
        Func<string[]> roadside = () => first.GetComponentsInChildren<EnvironmentPosition>()
            .Select(e => string.Join(",", Children(e, true).Select(g => g.name))).ToArray();
        string[] before = roadside();
        Run("wait 5");
        // After 5 seconds the first block is behind the car and moves ahead by two blocks: 0 + 2 ×
        // 200 = 400.
        Assert.Equal(400, first.transform.position.z);
        // A change in the slots' shown prop names shows the roadside was redrawn.
        Assert.NotEqual(before, roadside());
    }

    [Fact]
    public void TrafficComesAheadInRowsWithALaneOpenAndFasterAtSpeed()
    {
        Run("tap Play", "wait 2.1");
        Assert.NotEmpty(Cars);
        // New traffic appears more than 150 units ahead of the player.
        Assert.All(Cars, car => Assert.True(car.position.z > Player.position.z + 150));
        Run("wait 8");
        int cruising = Rows().Count;

        Run("tap Pause", "wait 10");
        // While paused, no new rows appear.
        Assert.Equal(cruising, Rows().Count);
        Run("tap Resume", "hold Up 10");
        // Ten seconds at full speed must add more rows than cruising made, so the count more than
        // doubles.
        Assert.True(Rows().Count - cruising > cruising);
        // Each row leaves a lane open: one to three cars.
        Assert.All(Rows(), row => Assert.InRange(row.Count, 1, 3));

        Crash();
        int cars = Cars.Count;
        Run("wait 10");
        // After the crash no new cars appear.
        Assert.Equal(cars, Cars.Count);
    }

    [Fact]
    public void ClosePassesOnBothSidesBuildOneCombo()
    {
        Run("tap Play");
        var shown = new List<string>();
        for (int i = 0; i < 300; i++)
        {
            string[] before = { Shown("LeftText"), Shown("RightText") };
            Run("wait 0.1");
            // Records a label only when it is non-empty and changed since the last 0.1-second
            // step, prefixed L or R by side, so one pass is not counted twice.
            shown.AddRange(new[] { Shown("LeftText"), Shown("RightText") }.Select((text, side) => text == "" || text == before[side] ? "" : "LR"[side] + text).Where(pass => pass != ""));
        }
        // The first pass pays 100, and later passes on each side reach 200 or more, so both sides
        // feed one combo.
        Assert.Equal("+100", shown[0].Substring(1));
        Assert.Contains(shown, pass => pass[0] == 'L' && int.Parse(pass.Substring(1)) >= 200);
        Assert.Contains(shown, pass => pass[0] == 'R' && int.Parse(pass.Substring(1)) >= 200);
        // The score equals the sum of every recorded pass bonus.
        Assert.Equal(shown.Sum(pass => int.Parse(pass.Substring(1))).ToString(), Shown("Score"));

        Run("tap Pause", "wait 1.1");
        // Both labels clear within 1.1 seconds, even while paused.
        Assert.Equal("", Shown("LeftText") + Shown("RightText"));
    }

    [Fact]
    public void CrashEndsTheRunPaysCoinsAndShowsAnAdEveryFifthGame()
    {
        Run("tap Play");
        string crash = Crash();
        Assert.Contains("Play Games: submit", crash);
        Assert.Equal("", Shown("NewBest"));
        Assert.Contains("Pause can't be tapped", Run("tap Pause"));

        // Driving 20 seconds before crashing scores at least 100, beating the first game.
        Run("tap Restart", "wait 20");
        crash = Crash();
        int score = int.Parse(Shown("Score"));
        Assert.Equal(score.ToString(), Shown("ScoreResult"));
        // One coin per 100 points, by integer division: a score of 1250 pays 12.
        Assert.Equal((score / 100).ToString(), Shown("CoinResult"));
        Assert.Contains($"Play Games: submit {score} ", crash);
        Assert.Equal("New Best", Shown("NewBest"));
        Assert.True(score >= 100);

        // Each pass checks the previous game's crash: games 2 to 4 show no interstitial, and the
        // fifth crash does.
        for (int game = 3; game <= 5; game++)
        {
            Assert.DoesNotContain("interstitial shown", crash);
            Run("tap Restart");
            crash = Crash();
        }
        Assert.Contains("AdMob: interstitial shown", crash);
    }

    [Fact]
    public void PauseStopsTrafficEngineAndMusic()
    {
        Run("tap Play", "wait 3");
        int cars = Cars.Count;
        float z = Player.position.z;
        Run("tap Pause", "wait 10");
        Assert.False(Playing("Car(Clone)") || Playing("Music"));
        Assert.Equal(cars, Cars.Count);
        // While paused, the player does not move.
        Assert.Equal(z, Player.position.z);
        Run("tap Resume", "wait 3");
        Assert.True(Playing("Car(Clone)") && Playing("Music"));
        Assert.True(Cars.Count > cars);
    }

    [Fact]
    public void RestartKeepsOneMusicExitRemovesItAndLevel2MusicStopsAtGameOver()
    {
        Run("tap Play");
        GameObject music = Named("Music");
        Crash();
        Assert.Contains("level 1", Run("tap Restart"));
        // The counter includes the restart, so it reads 2 after one restart.
        Assert.Equal(2, PlayerPrefs.GetInt("GameCount"));
        // Restart keeps the same music object instead of adding a second one.
        Assert.Same(music, Engine.Objects.Single(g => g.GetComponent<MusicManager>() != null));
        Assert.True(Playing("Music"));

        Run("wait 20");
        Crash();
        Assert.True(Coins > 0);
        Assert.Contains($"Coins: You have: {Coins}", Run("tap Exit"));
        // Exiting to the menu removes the music object.
        Assert.DoesNotContain(Engine.Objects, g => g.GetComponent<MusicManager>() != null);

        Earn5000();
        Run("tap LockSnowyDay");
        // On level 2 the music starts with the road and stops at the crash.
        Assert.Contains("Music: sound plays", Run("tap SnowyDay"));
        Assert.Contains("Music: sound stopped", Crash());
    }
}
