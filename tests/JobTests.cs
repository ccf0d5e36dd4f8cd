/*
 * Plays the game through its scene as a player would, one job per test, each starting from its own
 * data folder with Start and, where saved state matters, seeding PlayerPrefs and then calling
 * Restart. Do sends waits, key presses, clicks, swipes and pauses to the scene and returns
 * everything written to the console, so sounds, store answers, opened links and ad requests are
 * checked as text. Results are read back from tagged scene objects, named UI elements and
 * PlayerPrefs. Start without Restart reuses the folder but drops unsaved preferences, and the
 * Consent and Pause tests rely on that difference.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

// One test a job of the game, played through the host's scene.
public class JobTests : GameTest
{
    /// <summary>
    /// Looked up again on each use rather than cached, so the Restart test can compare the music
    /// source found before and after a scene reload.
    /// </summary>
    static AudioSource Music => GameObject.FindWithTag("MusicPlayer").GetComponent<AudioSource>();

    [Fact]
    public void Start_FadesInOnTheMenu_FirstStartAsksConsent()
    {
        Start();
        // The full-screen cover starts opaque (alpha 1, checked to one decimal place) and has to
        // be fully faded after 0.6 seconds.
        Assert.Equal(1, Get<CanvasGroup>("fullscreenView").alpha, 1);
        Do("wait 0.6");
        Assert.True(Get<CanvasGroup>("fullscreenView").alpha <= 0);
        Assert.True(Shown("tapToPlayButton") && Shown("userConsentCanvas") && !Shown("scoreText") && !Shown("restartButton"));
        Assert.Equal("<sprite index=0 tint=#535353FF> 0", Best);
        Assert.Equal("0", Text("coinText"));
        // A fresh data folder owns only ball 1, stored as an int array.
        Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("ballsArray"));
        Assert.False(game.highScorePlane.activeInHierarchy);
        // With nothing saved, the graphics level image shows the level4 sprite.
        Assert.Equal("level4", Get<Image>("graphicsLevelImage").sprite.name);
        Assert.True(BannerView.Latest.Shown);

        // A best of 50, 7 coins and npa 2 are seeded and saved by Restart. The menu then reads
        // them back: the high-score plane moves to z 50 and shows, and the consent canvas stays
        // hidden.
        PlayerPrefs.SetInt("score", 50);
        PlayerPrefs.SetInt("coins", 7);
        PlayerPrefs.SetInt("npa", 2);
        Restart();
        Assert.Equal(50, game.highScorePlane.transform.position.z);
        Assert.True(game.highScorePlane.activeInHierarchy && !Shown("userConsentCanvas"));
        Assert.Equal("<sprite index=0 tint=#535353FF> 50", Best);
        Assert.Equal("7", Text("coinText"));
    }

    [Fact]
    public void Play_StartsOnceFadedIn_ScoreRises()
    {
        Start();
        // Pressing S before the fade has finished must not start the game. The same key after the
        // 0.6-second fade does.
        Do("key S");
        Assert.False(game.isPlaying);
        Do("wait 0.6", "key S", "wait 1");
        Assert.True(game.isPlaying && !Shown("tapToPlayButton") && !Shown("bestScoreText") && Shown("scoreText"));
        // The score text is the ball's z position truncated to an int and wrapped in bold tags.
        Assert.Equal("<b>" + (int)player.transform.position.z + "</b>", Text("scoreText"));
        // After about one second of play the ball sits between z 11 and 13.
        Assert.InRange(player.transform.position.z, 11, 13);
    }

    [Fact]
    public void Lanes_KeysAndSwipesMoveOneLane_StoppingAtTheEdge()
    {
        Start();
        Play();
        // Four left moves, with JoystickButton4 counting as one of them, leave the ball at x -3.9,
        // so presses past the left edge change nothing. The 0.2-second waits let each lane move
        // finish before the next.
        Do("key LeftArrow", "wait 0.2", "key JoystickButton4", "wait 0.2", "key LeftArrow", "wait 0.2", "key LeftArrow", "wait 0.2");
        Assert.Equal(-3.9f, player.transform.position.x);
        // A right swipe, the right arrow and JoystickButton5 are each one move right, and together
        // they bring the ball back to x 0, checked to three decimals.
        Do("swipe right", "wait 0.2", "key RightArrow", "wait 0.2", "key JoystickButton5", "wait 0.2");
        Assert.Equal(0f, player.transform.position.x, 3);
        Assert.True(game.isPlaying);
    }

    [Fact]
    public void Track_RowsAndTerrainsPassedAreReplacedAhead_BlocksFallEveryFiveSeconds()
    {
        // Seed 1 fixes the random track, so the counts below are repeatable.
        Start(seed: 1);
        Play();
        Do("wait 4.5");
        Assert.True(game.isPlaying);
        // Rows that have been passed are put back ahead. The number of groundRow clones stays at 6
        // while groundIndex goes past 7 and terrainIndex goes past 3.
        Assert.Equal(6, Engine.Objects.Count(o => o.name == "groundRow(Clone)"));
        Assert.True(game.groundIndex > 7 && game.terrainIndex > 3);
        // Five obstacles are expected at height 22, above the track, and at least one obstacle
        // already lies beyond z 140.
        Assert.Equal(5, Engine.Objects.Count(o => o.name == "obstacle(Clone)" && o.transform.position.y == 22));
        Assert.Contains(Engine.Objects, o => o.name == "obstacle(Clone)" && o.transform.position.z > 140);
    }

    [Fact]
    public void Boost_AddsALifeAndSpeed()
    {
        Start();
        Play();
        // Place sets the boost 2 units ahead on the ball's lane, close enough to be reached within
        // the 0.3 seconds waited.
        Place(boost);
        string output = Do("wait 0.3");
        Assert.Contains("[speaker] boost plays", output);
        // The run starts with one life, so a boost makes two, and that one extra life shows
        // exactly one icon.
        Assert.Equal(2, game.currentLives);
        Assert.True(Shown("boost1") && !Shown("boost2"));
        Assert.True(Get<CanvasGroup>("boostView").alpha > 0);
        CinemachineVirtualCamera vcam = GameObject.FindWithTag("VCam").GetComponent<CinemachineVirtualCamera>();
        // The boost raises the virtual camera's priority to 11 and sets its Perlin noise amplitude
        // to 0.5.
        Assert.Equal(11, vcam.Priority);
        Assert.Equal(0.5f, vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
        // Half a second after the pickup, the forward speed is above 12.
        Do("wait 0.5");
        Assert.True(player.currentZVelocity > 12);
    }

    [Fact]
    public void Coin_CountsOnceAndIsSaved()
    {
        Start();
        Play();
        GameObject picked = Place(coin);
        string output = Do("wait 0.3");
        Assert.Contains("[speaker] coin plays", output);
        Assert.Equal("1", Text("coinText"));
        Assert.Equal(1, PlayerPrefs.GetInt("coins"));
        // Unity's overloaded == makes a destroyed object compare equal to null. This checks that
        // the picked coin was destroyed, so it cannot be counted again.
        Assert.True(picked == null);
    }

    [Fact]
    public void Obstacle_TakesTheExtraLives_ThenEndsTheGame()
    {
        // The boost first gives a second life, so the next obstacle costs a life instead of ending
        // the game.
        Start(seed: 1);
        Play();
        Place(boost);
        Do("wait 0.3");
        Place(game.obstacle);
        string output = Do("wait 0.3");
        Assert.Contains("[speaker] boom plays", output);
        // With two lives, a hit leaves the game running with one life, hides the single boost icon
        // and brings up the obstacle view.
        Assert.True(game.isPlaying && game.currentLives == 1 && !Shown("boost1"));
        Assert.True(Get<CanvasGroup>("obstacleView").alpha > 0);
        // Speed is sampled right after the hit and has to be lower 0.2 seconds later.
        float speed = player.currentZVelocity;
        Do("wait 0.2");
        Assert.True(player.currentZVelocity < speed);
        Do("wait 1.3");

        // On the last life an obstacle ends the game. Restart and share are offered, but not the
        // gift, because the coins saved here are below the 100 that RuleTests shows a gift needs.
        Place(game.obstacle);
        Do("wait 0.3");
        Assert.False(game.isPlaying);
        Assert.True(Shown("restartButton") && Shown("shareButton") && !Shown("giftButton"));
        // The first finished game beats an empty best, so the label shows the new-best message in
        // place of the score.
        Assert.Equal("New Best Score!", Best);
        // The saved best lies between 20 and the ball's final z.
        Assert.InRange(PlayerPrefs.GetInt("score"), 20, (int)player.transform.position.z);
    }

    [Fact]
    public void Restart_ReloadsTheScene_KeepingBestCoinsAndMusic()
    {
        Start();
        // Five coins are seeded and saved so that, after the R reload, kept coins can be told
        // apart from a fresh zero.
        PlayerPrefs.SetInt("coins", 5);
        Restart();
        AudioSource music = Music;
        // The old controller is kept to prove that R loads a new scene, while the music source has
        // to stay the same object and keep playing across the reload.
        GameController before = game;
        GameOver();
        int best = PlayerPrefs.GetInt("score");
        // R after game over first marks the music player to fade. 0.6 seconds later the new scene
        // is up with the menu.
        Do("key R");
        Assert.True(GameObject.FindWithTag("MusicPlayer").GetComponent<MusicPlayer>().shouldFadeMusic);
        Do("wait 0.6");
        Assert.NotSame(before, game);
        Assert.Same(music, Music);
        Assert.True(music.isPlaying && Shown("tapToPlayButton") && !Shown("restartButton"));
        Assert.Equal("<sprite index=0 tint=#535353FF> " + best, Best);
        Assert.Equal("5", Text("coinText"));
    }

    [Fact]
    public void Share_SavesTheScreenshotAndSharesTheScore()
    {
        Start();
        GameOver();
        string output = Do("click shareButton");
        // The screenshot is read from the temporary cache folder. Only its first four bytes, the
        // PNG signature, are checked.
        byte[] png = File.ReadAllBytes(Path.Combine(Application.temporaryCachePath, "screenshot.png"));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        Assert.Contains("[share]", output);
        // The shared sentence holds the score as shown on screen. Trimming those four characters
        // from both ends strips the bold tags and stops at the digits.
        Assert.Contains("I just made a score of " + Text("scoreText").Trim('<', 'b', '>', '/') + " at ", output);
        Assert.True(Shown("shareButton") && Shown("restartButton"));
    }

    [Fact]
    public void Options_OpenAndClose()
    {
        Start();
        // These are the six buttons the options menu shows and hides together.
        string[] menu = { "soundOnButton", "graphicsLevelButton", "creditsButton", "userConsentButton", "restorePurchasesButton", "removeAdsButton" };
        Do("click optionsButton");
        Assert.All(menu, button => Assert.True(Shown(button)));
        // Sound starts on, so the sound-off button stays hidden. The get-more-coins button is
        // hidden while the menu is open and returns once it closes.
        Assert.False(Shown("soundOffButton") || Shown("getMoreCoinsButton"));
        Do("click optionsButton");
        Assert.All(menu, button => Assert.False(Shown(button)));
        Assert.True(Shown("getMoreCoinsButton"));
    }

    [Fact]
    public void Sound_OffStopsMusicAndEffects_OnPlaysAgain()
    {
        Start();
        // Clicking soundOnButton turns sound off: soundEnabled is saved as 0 and the music stops.
        Do("click optionsButton", "click soundOnButton");
        Assert.Equal(0, PlayerPrefs.GetInt("soundEnabled"));
        Assert.False(Music.isPlaying);
        // While sound is off, further clicks may write no [speaker] line to the console.
        Assert.DoesNotContain("[speaker]", Do("click optionsButton", "click optionsButton"));
        Do("click soundOffButton");
        Assert.Equal(1, PlayerPrefs.GetInt("soundEnabled"));
        Assert.True(Music.isPlaying && Shown("soundOnButton"));
    }

    [Fact]
    public void Graphics_NextLevelReloadsWithTheMenuOpen()
    {
        Start();
        // One click from a fresh start saves level 1 and reloads the scene with the options menu
        // still open.
        Do("click optionsButton", "click graphicsLevelButton");
        Assert.Equal(1, PlayerPrefs.GetInt("graphicsLevel"));
        Assert.True(Shown("graphicsLevelButton") && Shown("soundOnButton"));
        Assert.Equal("level1", Get<Image>("graphicsLevelImage").sprite.name);
        // At level 1, post-processing is off, the low ground material and three low terrains are
        // used, and the score text takes this exact colour.
        Assert.False(GameObject.FindWithTag("MainCamera").GetComponent<PostProcessVolume>().enabled);
        Assert.Equal("lowGroundMaterial", game.currentGroundMaterial.name);
        Assert.Equal(3, Engine.Objects.Count(o => o.name == "lowTerrain(Clone)"));
        Assert.Equal(new Color(0.51f, 0.522f, 0.502f, 1), Get<Text>("scoreText").color);
    }

    [Fact]
    public void Credits_OpenLinksAndClose()
    {
        Start();
        Do("click optionsButton", "click creditsButton");
        Assert.True(Shown("creditsView"));
        // Each link button writes the address it opens to the console, under the [browser] tag.
        string output = Do("click twitterButton", "click linkButton");
        Assert.Contains("[browser] opens https://twitter.com/Telvivan", output);
        Assert.Contains("[browser] opens https://www.free-stock-music.com", output);
        Do("click closeCreditsButton");
        Assert.False(Shown("creditsView"));
    }

    [Fact]
    public void Consent_DialogAndPopupSaveTheChoice()
    {
        Start();
        // Closing the dialog saves npa 1. The following Start runs without a save, so the dialog
        // is asked again, and continuing saves npa 2.
        Do("click closeConsentButton");
        Assert.Equal(1, PlayerPrefs.GetInt("npa"));
        Assert.False(Shown("userConsentCanvas"));
        Start();
        Do("click continueConsentButton");
        Assert.Equal(2, PlayerPrefs.GetInt("npa"));

        // The options popup reads its answers from standard input. With No then Yes queued, two
        // clicks on userConsentButton save npa 1 and then npa 2.
        System.Console.SetIn(new StringReader("No\nYes\n"));
        Do("click optionsButton", "click userConsentButton");
        Assert.Equal(1, PlayerPrefs.GetInt("npa"));
        Do("click userConsentButton");
        Assert.Equal(2, PlayerPrefs.GetInt("npa"));
    }

    [Fact]
    public void Shop_ShowsPrices_VideoPays30_StoreAnswersUnpaid()
    {
        Start();
        Do("click getMoreCoinsButton");
        Assert.True(Shown("shopView"));
        // With no paying store set, the shop shows these three dollar prices.
        Assert.Equal(new[] { "$0.99", "$1.99", "$2.99" }, new[] { "get200CoinsPriceText", "get500CoinsPriceText", "get1000CoinsPriceText" }.Select(Text));
        // A watched video adds 30 coins, and the rewarded video reports loaded again afterwards.
        Do("click watchVideoButton");
        Assert.Equal("30", Text("coinText"));
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
        // Every buy here is declined, so the coin count stays at the 30 from the video.
        string output = Do("click buy200Button", "click buy500Button", "click buy1000Button");
        Assert.Contains("[store] coins_1000: payment declined", output);
        Assert.Equal(30, PlayerPrefs.GetInt("coins"));
        Do("click closeShopButton");
        Assert.False(Shown("shopView"));
    }

    [Fact]
    public void RemoveAdsAndRestore_GoToTheStore_UnpaidChangesNothing()
    {
        // Android is the platform where the banner is placed under the UI.
        Start(RuntimePlatform.Android);
        string output = Do("click optionsButton", "click removeAdsButton", "click restorePurchasesButton");
        Assert.Contains("[store] remove_ads: payment declined", output);
        Assert.Contains("[store] restore: nothing was bought", output);
        Assert.False(PlayerPrefs.HasKey("adsRemoved"));
        Assert.True(BannerView.Latest.Shown);
        // With the banner showing, the UI canvas starts 90 units above the bottom. RuleTests shows
        // this dropping to 0 once ads are removed.
        Assert.Equal(90, Get<RectTransform>("canvasUI").offsetMin.y);
    }

    [Fact]
    public void Balls_UnlockedEquips_LockedOpensTheShop()
    {
        Start();
        // Owning balls 1 and 3 should unlock exactly cells 1 and 3 of the six.
        PlayerPrefsX.SetIntArray("ballsArray", new[] { 1, 3 });
        Restart();
        Do("click ballsButton", "wait 0.1");
        // The 0.1-second wait lets the grid build its cells. Only active objects carrying a
        // BallCell are collected, in scene order.
        BallCell[] cells = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<BallCell>()).Where(c => c != null).ToArray();
        Assert.Equal(new[] { true, false, true, false, false, false }, cells.Select(c => c.isUnlocked));
        // Unlocked cells are tinted white and locked ones gray.
        Assert.Equal(new[] { Color.white, Color.gray }, cells.Take(2).Select(c => c.GetComponent<Image>().color));
        // Clicking the third cell, which is unlocked, equips ball 3 and saves it. Clicking the
        // second, which is locked, opens the shop instead.
        Do("click ballCell(Clone) 3");
        Assert.Equal(3, PlayerPrefs.GetInt("ball"));
        Assert.Equal("ball3", player.GetComponent<Renderer>().material.name);
        Do("click ballCell(Clone) 2");
        Assert.True(Shown("shopView"));
        Do("click closeShopButton", "click closeBallsGridButton");
        Assert.False(Shown("ballsGrid"));
    }

    [Fact]
    public void Gift_Spends100CoinsOnARandomBall_UseEquipsIt()
    {
        Start();
        // 150 coins pays for one 100-coin gift and leaves 50.
        PlayerPrefs.SetInt("coins", 150);
        Restart();
        GameOver();
        Do("click giftButton");
        // The gift hides the main UI behind its own canvas and fades the music.
        Assert.True(!Shown("canvasUI") && Shown("giftCanvas"));
        Assert.True(GameObject.FindWithTag("MusicPlayer").GetComponent<MusicPlayer>().shouldFadeMusic);
        Do("click getButton");
        Assert.Equal(50, PlayerPrefs.GetInt("coins"));
        // Single throws unless exactly one ball besides ball 1 was added, so the won ball must be
        // new and between 2 and 6.
        int won = PlayerPrefsX.GetIntArray("ballsArray").Single(b => b != 1);
        Assert.InRange(won, 2, 6);
        Assert.True(Shown("ball") && Shown("useButton") && !Shown("getButton"));
        Assert.Equal("ball" + won, Scene.UI("ball").GetComponent<Renderer>().material.name);
        Assert.True(Get<CanvasGroup>("whiteView").alpha > 0);
        // Use equips the shown ball and, after the 0.6-second fade, returns to the menu.
        Do("click useButton", "wait 0.6");
        Assert.Equal("ball" + won, player.GetComponent<Renderer>().material.name);
        Assert.True(Shown("tapToPlayButton"));
    }

    [Fact]
    public void Pause_SavesThePreferences()
    {
        Start();
        // A close without a pause is not written, so the next Start begins without npa. A pause
        // saves the preferences, and the choice survives the following Start.
        Do("click closeConsentButton");
        Start();
        Assert.False(PlayerPrefs.HasKey("npa"));
        Do("click closeConsentButton", "pause");
        Start();
        Assert.Equal(1, PlayerPrefs.GetInt("npa"));
    }
}
