/*
 * Runs the coin shop screen. On Start it finds the ad, game, purchase and sound components by tag,
 * subscribes to the rewarded-video callback, and fills the three price labels from the purchaser.
 * Each button plays the menu sound and then forwards to the purchaser or the ad manager. A granted
 * video reward only sets a flag, and the next Update adds the 30 coins.
 */
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour {

	public Text get200CoinsPriceText;
	public Text get500CoinsPriceText;
	public Text get1000CoinsPriceText;

	private AdMobManager adMobManager;
	private GameController gameController;
	private Purchaser purchaser;
	private SoundEffectsManager soundEffectsManager;

	/// <summary>
	/// The reward callback sets this flag and Update clears it, so the coins are added from the
	/// frame loop and not inside the ad callback.
	/// </summary>
	private bool shouldAddCoins = false;

	void Start () {

		GameObject admobObject = GameObject.FindWithTag("AdMob");
		if (admobObject != null) {
			adMobManager = admobObject.GetComponent <AdMobManager>();
		}

		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
		if (gameControllerObject != null) {
			gameController = gameControllerObject.GetComponent <GameController>();
		}

		GameObject purchaserObject = GameObject.FindWithTag("Purchaser");
		if (purchaserObject != null) {
			purchaser = purchaserObject.GetComponent <Purchaser>();
		}

		GameObject soundManagerObject = GameObject.FindWithTag("SoundEffectsManager");
		if (soundManagerObject != null) {
			soundEffectsManager = soundManagerObject.GetComponent <SoundEffectsManager>();
		}

		adMobManager.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

		SetPrices();
	}

	/// <summary>
	/// Pays the 30-coin video reward, then clears the flag so the same reward is not credited again
	/// on later frames.
	/// </summary>
	void Update () {
		if (shouldAddCoins) {
			gameController.AddCoins(30);
			shouldAddCoins = false;
		}
	}

	private void SetPrices () {
		get200CoinsPriceText.text = purchaser.Get200CoinsPrice();
		get500CoinsPriceText.text = purchaser.Get500CoinsPrice();
		get1000CoinsPriceText.text = purchaser.Get1000CoinsPrice();
	}

	public void WatchVideo () {
		soundEffectsManager.PlayMenuSound();
		adMobManager.ShowRewardVideo();
	}

	public void Buy200Coins () {
		soundEffectsManager.PlayMenuSound();
		purchaser.Buy200Coins();
	}

	public void Buy500Coins () {
		soundEffectsManager.PlayMenuSound();
		purchaser.Buy500Coins();
	}

	public void Buy1000Coins () {
		soundEffectsManager.PlayMenuSound();
		purchaser.Buy1000Coins();
	}

	public void CloseShop () {
		soundEffectsManager.PlayMenuSound();
		this.gameObject.SetActive(false);
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
	   shouldAddCoins = true;
    }

}
