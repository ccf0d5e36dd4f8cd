/*
 * Checks the edges behind the job tests: the cap on life icons, a best score that is not beaten,
 * the gift's coin cost and random wins, consent extras on the banner request, graphics
 * wrap-around, short or vertical swipes, and the paying store. PayingStore swaps a paying store
 * into the scene's Purchaser, so purchases and restores go through.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void Lives_IconsStopAtFour_AnObstacleLeavesOne()
    {
        Start();
        Play();
        // Five boosts on top of the starting life make six lives, but only four icons exist to
        // show them.
        for (int i = 0; i < 5; i++)
        {
            Place(boost);
            Do("wait 0.3");
        }
        Assert.Equal(6, game.currentLives);
        Assert.All(new[] { "boost1", "boost2", "boost3", "boost4" }, icon => Assert.True(Shown(icon)));
        // One obstacle takes every extra life at once, leaving one, and the game keeps going.
        Place(game.obstacle);
        Do("wait 0.3");
        Assert.True(game.isPlaying && game.currentLives == 1);
        Assert.All(new[] { "boost1", "boost2", "boost3", "boost4" }, icon => Assert.False(Shown(icon)));
    }

    [Fact]
    public void BestScore_IsKeptWhenNotBeaten_GiftNeedsAHundredCoins()
    {
        Start();
        // A best of 1000 is out of reach for a short run, and 99 coins is one short of a gift.
        PlayerPrefs.SetInt("score", 1000);
        PlayerPrefs.SetInt("coins", 99);
        Restart();
        GameOver();
        Assert.Equal("<sprite index=0 tint=#535353FF> 1000", Best);
        Assert.Equal(1000, PlayerPrefs.GetInt("score"));
        Assert.False(Shown("giftButton"));
    }

    [Fact]
    public void Gift_EveryBallFromTwoToTheLastCanBeWon_CoinsStopAtZero()
    {
        Start();
        PlayerPrefs.SetInt("coins", 250);
        // The gift canvas is opened directly, without a game over. 250 coins pays for two gifts.
        game.ShowGiftCanvas();
        Do("wait 0.02");
        for (int i = 0; i < 40; i++)
        {
            // A gift hides getButton, so it is switched back on before each click. Forty clicks
            // should win every ball from 2 to 6, never add ball 1 again, and leave the coins at 0
            // rather than negative.
            Scene.UI("getButton").SetActive(true);
            Do("click getButton");
        }
        int[] won = PlayerPrefsX.GetIntArray("ballsArray");
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, won.Distinct().OrderBy(b => b));
        Assert.Equal(1, won.Count(b => b == 1));
        Assert.Equal(0, PlayerPrefs.GetInt("coins"));
        Assert.Equal("0", Text("coinText"));
    }

    [Fact]
    public void Gift_ContinueRestarts_CloseReturnsToTheUI()
    {
        Start();
        PlayerPrefs.SetInt("coins", 100);
        Restart();
        GameOver();
        // Close returns to the UI with the gift still offered. Get then continue reloads to the
        // menu without equipping, so the saved ball stays at its default of 1.
        Do("click giftButton", "click closeGiftButton");
        Assert.True(Shown("canvasUI") && Shown("giftButton") && !Shown("giftCanvas"));
        Do("click giftButton", "click getButton", "click continueButton", "wait 0.6");
        Assert.True(Shown("tapToPlayButton") && !Shown("giftCanvas"));
        Assert.Equal(1, PlayerPrefs.GetInt("ball", 1));
    }

    [Fact]
    public void Consent_BannerAsksNonPersonalizedAdsUnlessTwoIsSaved()
    {
        Start();
        PlayerPrefs.SetInt("npa", 1);
        // Output captures the console during Restart, where the banner request is written with its
        // extras. A saved npa of 1 asks for non-personalized ads, while 2 adds no extras.
        Assert.Contains("[ads] banner loads with extras {npa=1}", Output(() => Restart()));
        PlayerPrefs.SetInt("npa", 2);
        Assert.Contains("[ads] banner loads with extras {}", Output(() => Restart()));
    }

    [Fact]
    public void Graphics_LevelFiveWrapsToOne()
    {
        Start();
        // From level 5, the next level wraps to 1.
        PlayerPrefs.SetInt("graphicsLevel", 5);
        Restart();
        Do("click optionsButton", "click graphicsLevelButton");
        Assert.Equal(1, PlayerPrefs.GetInt("graphicsLevel"));
    }

    [Fact]
    public void Options_NoRemoveAdsButtonOnceAdsAreRemoved()
    {
        Start();
        PlayerPrefsX.SetBool("adsRemoved", true);
        Restart();
        Do("click optionsButton");
        Assert.True(Shown("restorePurchasesButton") && !Shown("removeAdsButton"));
    }

    [Fact]
    public void Swipe_ShortOrUpwardSwipesLeaveTheLane()
    {
        Start();
        Play();
        // Both drags start at (180, 320). One moves only 30 pixels left, and the other moves 300
        // down and 80 left, and neither may change the lane.
        foreach (Vector3 end in new[] { new Vector3(150, 320, 0), new Vector3(100, 20, 0) })
        {
            // SetMouse presses the button at the start point, and 0.02 seconds later releases it
            // at the end point.
            Input.SetMouse(true, new Vector3(180, 320, 0));
            Do("wait 0.02");
            Input.SetMouse(false, end);
            Do("wait 0.3");
        }
        Assert.Equal(0f, player.transform.position.x);
    }

    [Fact]
    public void Purchaser_PaidStore_AddsCoinPacksAndRemovesAdsOnAPhone()
    {
        Start(RuntimePlatform.Android);
        PayingStore();
        Do("click getMoreCoinsButton");
        Assert.Equal("2,99 €", Text("get1000CoinsPriceText"));
        Do("click buy200Button", "click buy500Button", "click buy1000Button", "click closeShopButton");
        // The three packs together make 200 + 500 + 1000 = 1700 coins.
        Assert.Equal(1700, PlayerPrefs.GetInt("coins"));
        Assert.Equal("1700", Text("coinText"));

        Assert.Equal(90, Get<RectTransform>("canvasUI").offsetMin.y);
        Do("click optionsButton", "click removeAdsButton");
        Assert.True(PlayerPrefsX.GetBool("adsRemoved", false));
        // Removing ads drops the bottom offsets of the canvas and the scroll view to 0 and hides
        // the banner.
        Assert.Equal(0, Get<RectTransform>("canvasUI").offsetMin.y);
        Assert.Equal(0, Get<RectTransform>("showViewScrollView").offsetMin.y);
        Assert.False(BannerView.Latest.Shown);
    }

    [Fact]
    public void Purchaser_PaidRestore_BringsBackRemoveAds()
    {
        // The restore button is used on iPhone. Here the paying store's restore reports
        // remove_ads, which removes the ads.
        Start(RuntimePlatform.IPhonePlayer);
        PayingStore();
        Do("click optionsButton", "click restorePurchasesButton");
        Assert.True(PlayerPrefsX.GetBool("adsRemoved", false));
        Assert.False(BannerView.Latest.Shown);
    }

    // The scene's Purchaser gets a store that takes the payment.
    static void PayingStore()
    {
        // The Purchaser becomes the store's listener, and it receives the store as both controller
        // and extension provider through OnInitialized, so later buys and restores go through
        // PaidStore.
        Purchaser purchaser = GameObject.FindWithTag("Purchaser").GetComponent<Purchaser>();
        PaidStore store = new PaidStore(purchaser);
        purchaser.OnInitialized(store, store);
    }
}
