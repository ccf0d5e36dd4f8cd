/*
 * GameController runs one play session in a Unity scene. On Start it finds its helper objects by
 * tag, reads the saved best score and coins from PlayerPrefs, builds the first six ground rows and
 * three terrain pieces, and starts a coroutine that drops obstacles. Each frame, Update reads
 * keyboard shortcuts and fades the black fullscreenView out, which allows starting. Once a restart
 * is requested it fades the view back in and reloads the active scene, so every new run begins
 * from a fresh scene load rather than a reset of fields. startGame sets isPlaying, which drives
 * score updates and falling obstacles, and removeLife ends the run through gameOver when no extra
 * lives remain; the other public methods are UI handlers that toggle menu objects, store settings
 * and change the coin balance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using NatShareU;
using UnityEngine.Rendering.PostProcessing;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Prefab instantiated by SpawnNewGround, one row every 20 units along z.
    /// </summary>
    public GameObject groundRow;
    /// <summary>
    /// SpawnNewTerrain picks one of these from the stored "graphicsLevel" setting and the platform.
    /// </summary>
    public GameObject lowTerrain, mediumTerrain, highTerrain;
    /// <summary>
    /// obstacle is used both for the obstacles placed on rows and for the ones dropped from above
    /// by SpawnFallingObstacles.
    /// </summary>
    public GameObject obstacle, shield;

    /// <summary>
    /// Moved to z equal to the best score by SetHighScorePlanePosition; since the score is the
    /// player's z, it marks where the best run ended.
    /// </summary>
    public GameObject highScorePlane;

    /// <summary>
    /// Both are destroyed first thing in Start, before any rows or terrain are spawned.
    /// </summary>
    public GameObject groundToRemove;
    public GameObject terrainToRemove;
    
    /// <summary>
    /// SetUpCanvases changes the bottom offsets of canvasUI and giftCanvasChild; ShowGiftCanvas and
    /// HideGiftCanvas swap canvasUI and giftCanvas.
    /// </summary>
    public CanvasGroup canvasUI, giftCanvas, giftCanvasChild;
    public CanvasGroup creditsView, userConsentCanvas, shopView;

    public TextMeshProUGUI bestScoreText;
    public Text scoreText, coinText;
    public Button tapToPlayButton, giftButton, restartButton, shareButton, ballsButton, optionsButton, soundOnButton, soundOffButton, graphicsLevelButton, creditsButton, restorePurchasesButton, removeAdsButton, userConsentButton, getMoreCoinsButton;
    public Image tapToPlayImage;
    public Image boost1, boost2, boost3, boost4;
    /// <summary>
    /// Built in Start in the order boost1 to boost4; setNewLife indexes it with currentLives - 2,
    /// so the order must match the life count.
    /// </summary>
    Image[] boostsImages;
    /// <summary>
    /// fullscreenView is the black overlay: alpha 1 in Start, faded to 0 before starting is
    /// allowed, and raised back to 1 before the scene reloads.
    /// </summary>
    public CanvasGroup fullscreenView, ballsGrid, ballsPanelScrollView, showViewScrollView;

    /// <summary>
    /// Number of rows spawned so far; SetSpawnNewGround increments it after spawning, so the row
    /// and its obstacles use the value from before the increment.
    /// </summary>
    [HideInInspector] public int groundIndex = 0;
    [HideInInspector] public int terrainIndex = 0;

    /// <summary>
    /// Seven lane x positions 1.3 apart, symmetric around 0; Random.Range(0, 7) with ints excludes
    /// 7, so any of the seven can be picked.
    /// </summary>
    private float[] possibleObstacleValues = { -3.9f, -2.6f, -1.3f, 0.0f, 1.3f, 2.6f, 3.9f };

    PlayerManager player;
    CameraController vcam;
    MusicPlayer musicPlayer;
    SoundEffectsManager soundEffectsManager;
    MainCameraController mainCamera;
    Purchaser purchaser;
    AdMobManager adMobManager;

    AudioSource coinAudioSource;

    float lastz;
    /// <summary>
    /// currentScore is the player's z truncated to an int; previousScore is the saved best read
    /// from the "score" key.
    /// </summary>
    int currentScore, previousScore;

    /// <summary>
    /// canStart becomes true when the fade from black finishes; shouldRestart triggers the fade to
    /// black and reload; canRestart is set by gameOver, allows the R key restart and blocks the S
    /// key start.
    /// </summary>
    bool canStart, shouldRestart, canRestart;
    [HideInInspector] public bool isPlaying;
    bool isMenuOpen = false;

    /// <summary>
    /// 1 means no extra lives; setNewLife raises it, and removeLife drops it to 1, or to 0 on game
    /// over.
    /// </summary>
    [HideInInspector] public int currentLives = 1;

    /// <summary>
    /// Inserted as the tint of the TextMeshPro sprite tag in bestScoreText; RefreshCrownColor
    /// rebuilds the text with its current value.
    /// </summary>
    [HideInInspector] public string currentCrownColor = "#828580FF";

    /// <summary>
    /// These lists keep the spawned start-up objects so ReloadGrounds and ReloadTerrains can
    /// destroy them.
    /// </summary>
    List<GameObject> initialTerrains = new List<GameObject>();
    List<GameObject> initialGrounds = new List<GameObject>();

    /// <summary>
    /// Only rows spawned after these are set receive them, because SpawnNewGround assigns them at
    /// creation.
    /// </summary>
    [HideInInspector] public Material currentGroundMaterial;
    [HideInInspector] public Material currentBoostMaterial;

    // Start is called before the first frame update
    void Start()
    {

        // First destroy groundToRemove and terrainToRemove.
        Destroy(groundToRemove);
        // groundToRemove and terrainToRemove are gone before the loops below spawn their
        // replacements.
        Destroy(terrainToRemove);

        // Here starts the game.
        isPlaying = false;
        // canStart stays false until CheckIfCantStart finishes the fade from black.
        canStart = false;
        shouldRestart = false;
        canRestart = false;

        // Let's get the AudioSource here.
        coinAudioSource = GetComponent<AudioSource>();

        // Let's get the player's script.
        GameObject playerObject = GameObject.FindWithTag("Player");
        // A missing tag leaves the field null; the rest of Start calls mainCamera and vcam without
        // checks, so those tagged objects must exist in the scene.
        if (playerObject != null)
        {
            player = playerObject.GetComponent<PlayerManager>();
        }

        GameObject vcamObject = GameObject.FindWithTag("VCam");
        if (vcamObject != null)
        {
            vcam = vcamObject.GetComponent<CameraController>();
        }

        GameObject musicPlayerObject = GameObject.FindWithTag("MusicPlayer");
        if (musicPlayerObject != null)
        {
            musicPlayer = musicPlayerObject.GetComponent<MusicPlayer>();
        }

        GameObject soundEffectsManagerObject = GameObject.FindWithTag("SoundEffectsManager");
        if (soundEffectsManagerObject != null)
        {
            soundEffectsManager = soundEffectsManagerObject.GetComponent<SoundEffectsManager>();
        }

        GameObject mainCameraObject = GameObject.FindWithTag("MainCamera");
        if (mainCameraObject != null)
        {
            mainCamera = mainCameraObject.GetComponent<MainCameraController>();
        }

        GameObject purchaserObject = GameObject.FindWithTag("Purchaser");
        if (purchaserObject != null)
        {
            purchaser = purchaserObject.GetComponent<Purchaser>();
        }

        GameObject adMobObject = GameObject.FindWithTag("AdMob");
        if (adMobObject != null)
        {
            adMobManager = adMobObject.GetComponent<AdMobManager>();
        }

        // GetInt returns 0 when nothing was saved, and SetHighScorePlanePosition treats 0 as
        // having no best score.
        previousScore = PlayerPrefs.GetInt("score");
        // TextMeshPro rich text: sprite 0 tinted with currentCrownColor, followed by the score.
        bestScoreText.text = "<sprite index=0 tint=" + currentCrownColor + "> " + previousScore;

        // Hide some GameObjects.
        scoreText.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        soundOnButton.gameObject.SetActive(false);
        soundOffButton.gameObject.SetActive(false);
        graphicsLevelButton.gameObject.SetActive(false);
        creditsButton.gameObject.SetActive(false);
        userConsentButton.gameObject.SetActive(false);
        restorePurchasesButton.gameObject.SetActive(false);
        removeAdsButton.gameObject.SetActive(false);

        // Hide boost GameObjects.
        boost1.gameObject.SetActive(false);
        boost2.gameObject.SetActive(false);
        boost3.gameObject.SetActive(false);
        boost4.gameObject.SetActive(false);
        // Index 0 to 3 here match lives 2 to 5 in setNewLife.
        boostsImages = new Image[] { boost1, boost2, boost3, boost4 };

        // Hide balls grid.
        ballsGrid.gameObject.SetActive(false);

        // The screen starts black; at 2 alpha per second, CheckIfCantStart clears it in about half
        // a second.
        fullscreenView.alpha = 1.0f;

        // Set graphics level at the very beginning.
        mainCamera.SetGraphicsLevel(-1);

        // Spawn all 6 ground rows and 3 terrains in the very beginning.
        for (int i = 0; i < 6; i++)
        {
            // Rows land at z 0, 20, ..., 100; rows 0 and 1 get no obstacles or shields, so the
            // first obstacles appear around z 40.
            GameObject initialGround = SetSpawnNewGround();
            initialGrounds.Add(initialGround);
        }

        for(int i = 0; i < 3; i++)
        {
            // Terrains land at z 0, 58 and 116; the one at index 1 is mirrored by SpawnNewTerrain.
            GameObject initialTerrain = SetSpawnNewTerrain();
            initialTerrains.Add(initialTerrain);
        }

        // Spawn falling blocks.
        StartCoroutine(SpawnFallingObstacles());

        // Speed Noise just at the beginning is low.
        vcam.StartSpeedNoise(0.4f);

        // Check coins amount at the beginning.
        coinText.text = PlayerPrefs.GetInt("coins", 0).ToString();

        // Call AskUserConsent.
        AskUserConsent();

        // Init balls array.
        InitBallsArray();

        // Set high score's plane position.
        SetHighScorePlanePosition();

        // Set up the canvases.
        SetUpCanvases();

        // Runs after the menu buttons were hidden above, with isMenuOpen still false, so
        // ToggleMenu opens the menu from its closed state.
        CheckIfShouldShowMenu();
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read before the fades, so a key press is checked against the flags as they were
        // at the end of the last frame.
        CheckIfIsPlaying();
        CheckIfCantStart();
        CheckIfShouldRestart();
    }

    void CheckIfIsPlaying()
    {
        // R or KeypadEnter restarts only after gameOver; S or KeypadPeriod starts only once the
        // fade is done and before any game over.
        if (!isPlaying)
        {
            if (Input.GetKeyDown(KeyCode.R) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (canRestart)
                {
                    RestartGame();
                }
            }

            if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.KeypadPeriod))
            {
                if (canStart && !canRestart)
                {
                    startGame();
                }
            }
        } else
        {
            // Update the score text continuously.
            updateScore();
        }
    }

    /// <summary>
    /// PlayerPrefs.Save writes pending preference changes to disk when the app is sent to the
    /// background.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            PlayerPrefs.Save();
        }
    }

    void CheckIfCantStart()
    {
        if (!canStart)
        {
            // Fade from black
            if (fullscreenView.alpha > 0)
            {
                // Each frame removes 2 × deltaTime; at 60 fps that is about 0.033 per frame, so
                // alpha reaches 0 after about 30 frames.
                fullscreenView.alpha -= 2.0f * Time.deltaTime;
            }

            if (fullscreenView.alpha <= 0)
            {
                canStart = true;
            }
        }
    }

    void CheckIfShouldRestart()
    {
        if (shouldRestart)
        {
            // Fade to black.
            if (fullscreenView.alpha < 1)
            {
                fullscreenView.alpha += 2.0f * Time.deltaTime;
            }

            // Effectively restart.
            if (fullscreenView.alpha >= 1)
            {
                // Reloading by build index rebuilds the scene's objects, this controller included,
                // so every field returns to its initial value for the next run.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }
    }

    /// <summary>
    /// Called by the tap-to-play button or the S key; it hides the menu buttons, shows the score
    /// and sets isPlaying, which starts score updates and falling obstacles.
    /// </summary>
    public void startGame()
    {
        soundEffectsManager.PlayMenuSound();

        // Hide GameObjects....
        tapToPlayButton.gameObject.SetActive(false);
        ballsButton.gameObject.SetActive(false);
        optionsButton.gameObject.SetActive(false);
        bestScoreText.gameObject.SetActive(false);
        tapToPlayImage.gameObject.SetActive(false);

        // ...and show the score text.
        scoreText.gameObject.SetActive(true);

        // Hide Menu GameObjects.
        soundOnButton.gameObject.SetActive(false);
        soundOffButton.gameObject.SetActive(false);
        graphicsLevelButton.gameObject.SetActive(false);
        creditsButton.gameObject.SetActive(false);
        userConsentButton.gameObject.SetActive(false);
        restorePurchasesButton.gameObject.SetActive(false);
        removeAdsButton.gameObject.SetActive(false);
        getMoreCoinsButton.gameObject.SetActive(false);

        // Game is already being played now.
        isPlaying = true;
        musicPlayer.shouldUnfadeMusic = true;

        // Stop SpeedNoise.
        vcam.StopSpeedNoise();    
    }

    /// <summary>
    /// Only requests a restart; the scene is reloaded later in CheckIfShouldRestart once the fade
    /// to black completes. GiftCanvasController also calls this.
    /// </summary>
    public void RestartGame()
    {
        soundEffectsManager.PlayMenuSound();

        // Restart the game, by fading the music.
        musicPlayer.shouldFadeMusic = true;

        // Start to fade to black on restart.
        shouldRestart = true;
    }

    /// <summary>
    /// Spawns at the current index, then advances it, so the next call places its row 20 units
    /// further along z.
    /// </summary>
    public GameObject SetSpawnNewGround()
    {
        GameObject g = SpawnNewGround();
        groundIndex++;
        return g;
    }

    GameObject SpawnNewGround()
    {
        // Spawn new ground.
        Vector3 newSpawnPoint = new Vector3(0, -1, groundIndex * 20);
        // Example: groundIndex 3 puts the row at z 60 with y -1.
        GameObject newGroundRow = Instantiate(groundRow, newSpawnPoint, Quaternion.identity);
        Renderer groundRowRenderer = newGroundRow.GetComponent<Renderer>();
        groundRowRenderer.material = currentGroundMaterial;
        newGroundRow.GetComponent<GroundManager>().currentBoostMaterial = currentBoostMaterial;

        // Rows 0 and 1 stay empty; from row 2 on, each row gets 6 obstacles and 3 shields centred
        // on its z.
        if (groundIndex > 1)
        {
            // Spawn obstacles.
            for (int i=0; i<6; i++)
            {
                SpawnNewObstacle();
            }


            // Spawn shields.
            for(int i=0; i<3; i++)
            {
                SpawnNewShield();
            }
        }

        return newGroundRow;
    }

    public GameObject SetSpawnNewTerrain()
    {
        GameObject t = SpawnNewTerrain();
        terrainIndex++;
        return t;
    }

    public GameObject SpawnNewTerrain()
    {
        // Spawn new terrain.
        Vector3 spawnPoint = new Vector3(0, 0, terrainIndex * 58);
        // terrainIndex is the quantity of terrain already spawned.
        // Multiply times 58 because each terrain has 58 of lenght.

        GameObject terrain;

        // 0 is the default: medium terrain on Android and high elsewhere; 1 is low, 2 is medium,
        // and any other value gives high.
        int graphicsLevel = PlayerPrefs.GetInt("graphicsLevel", 0);

        if (graphicsLevel == 0)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                terrain = Instantiate(mediumTerrain, spawnPoint, Quaternion.identity);
            } else
            {
                terrain = Instantiate(highTerrain, spawnPoint, Quaternion.identity);
            }
        } else if (graphicsLevel == 1)
        {
            terrain = Instantiate(lowTerrain, spawnPoint, Quaternion.identity);
        } else if (graphicsLevel == 2)
        {
            terrain = Instantiate(mediumTerrain, spawnPoint, Quaternion.identity);
        } else
        {
            terrain = Instantiate(highTerrain, spawnPoint, Quaternion.identity);
        }


        // The negative x scale followed by the 180° turn about y maps a local point (x, z) to (x,
        // -z), so every odd-indexed piece, such as index 1 at z 58, is reversed along the track
        // about its pivot.
        if (terrainIndex % 2 != 0)
        {
            // Mirror the next terrain on the X axis.
            terrain.transform.localScale = new Vector3(-1, 1, 1);
            terrain.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }

        return terrain;
    }

    void SpawnNewObstacle()
    {
        // Int overload of Random.Range, so the result is 0 to 6.
        int randomObstacle = UnityEngine.Random.Range(0, 7);
        float obstacleX = possibleObstacleValues[randomObstacle];
        float obstacleY = 1.0f;
        // Example: groundIndex 3 gives z from 50.5 to 69.5 around the row centre at 60.
        float obstacleZ = UnityEngine.Random.Range(-9.5f, 9.5f); // It doesn't take too much care of remaining space until the next ground row.
        Vector3 newPosition = new Vector3(obstacleX, obstacleY, (groundIndex * 20) + obstacleZ);
        // The int overload gives a yaw of 0 to 89 whole degrees.
        Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 90), 0);
        Instantiate(obstacle, newPosition, rotation);
    }

    void SpawnNewShield()
    {
        // Shields use a continuous x from -4 to 4 rather than the lanes in possibleObstacleValues.
        float obstacleX = UnityEngine.Random.Range(-4.0f, 4.0f);
        float obstacleY = 1.0f;
        float obstacleZ = UnityEngine.Random.Range(-9.5f, 9.5f); // It doesn't take too much care of remaining space until the next ground row.
        Vector3 newPosition = new Vector3(obstacleX, obstacleY, (groundIndex * 20) + obstacleZ);
        Instantiate(shield, newPosition, Quaternion.identity);
    }

    /// <summary>
    /// Endless coroutine: every 5 seconds, if a run is in progress, it drops 5 obstacles from y 22
    /// ahead of the player; when not playing it only waits. Unity stops it when this object is
    /// destroyed by the scene reload.
    /// </summary>
    IEnumerator SpawnFallingObstacles()
    {
        for (; ;)
        {
            if (isPlaying)
            {
                for (int i = 0; i < 5; i++)
                {
                    int randomObstacle = UnityEngine.Random.Range(0, 7);
                    float obstacleX = possibleObstacleValues[randomObstacle];
                    float obstacleY = 22.0f;
                    float obstacleZ = UnityEngine.Random.Range(-0.5f, 18.5f);
                    // Example: player at z 100 with currentZVelocity 10 gives z from 124.5 to
                    // 143.5, leading the player by 2.5 seconds of travel plus the random offset.
                    Vector3 newPosition = new Vector3(obstacleX, obstacleY, player.transform.position.z + (player.currentZVelocity * 2.5f) + obstacleZ);
                    Instantiate(obstacle, newPosition, UnityEngine.Random.rotation);
                }
            }
            yield return new WaitForSeconds(5.0f);
        }
    }

    /// <summary>
    /// Reached only from removeLife when no extra life is left; it switches the UI to the restart
    /// and share state.
    /// </summary>
    void gameOver()
    {
        soundEffectsManager.PlayBoomSound();

        player.shouldUnfadeObstacle = true;

        // Start Speed Noise again after Game Over.
        vcam.StartSpeedNoise(0.4f);

        isPlaying = false;
        canRestart = true;
        restartButton.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(true);
        bestScoreText.gameObject.SetActive(true);
        // The gift button appears only when at least 100 coins are stored.
        DisplayGiftButton();

        // Compare the current score to the previous best one. replace it if needed.
        if (currentScore > previousScore)
        {
            bestScoreText.text = "New Best Score!";
            SaveScore();
        } else
        {
            bestScoreText.text = "<sprite index=0 tint=" + currentCrownColor + "> " + previousScore;
        }
    }

    /// <summary>
    /// Lives 2 to 5 show boost1 to boost4; for example, going from 1 to 2 shows boostsImages[0].
    /// Above 5 the count still rises but no image is shown.
    /// </summary>
    public void setNewLife()
    {
        if (isPlaying)
        {
            currentLives++;
            if (currentLives <= 5)
            {
                boostsImages[currentLives - 2].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// A hit with any extra lives removes all of them at once and keeps the player going with 1; a
    /// hit with 1 life ends the run. Either way, all boost images are hidden.
    /// </summary>
    public void removeLife()
    {
        if (isPlaying)
        {
            if (currentLives > 1)
            {
                soundEffectsManager.PlayBoomSound();

                player.shouldUnfadeObstacle = true;

                // Remove all lives, but one.
                currentLives = 1;
            }
            else
            {
                currentLives = 0;
                gameOver();
            }

            // Hide all boost object's GameObjects.
            boost1.gameObject.SetActive(false);
            boost2.gameObject.SetActive(false);
            boost3.gameObject.SetActive(false);
            boost4.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes only to PlayerPrefs; in this code the disk save happens in OnApplicationPause.
    /// </summary>
    void SaveScore()
    {
        if (previousScore < currentScore)
        {
            PlayerPrefs.SetInt("score", currentScore);
        }
    }

    void updateScore()
    {
        // The cast truncates toward zero, so z 57.9 shows 57.
        currentScore = (int)player.transform.position.z;
        scoreText.text = "<b>" + currentScore + "</b>";
    }

    /// <summary>
    /// Opening shows only the sound button matching "soundEnabled" (default 1) and shows the
    /// remove-ads button only if "adsRemoved" is false; closing hides them all and shows
    /// getMoreCoinsButton again.
    /// </summary>
    public void ToggleMenu()
    {
        soundEffectsManager.PlayMenuSound();

        if (isMenuOpen)
        {
            // If open, close everything.
            soundOnButton.gameObject.SetActive(false);
            soundOffButton.gameObject.SetActive(false);
            graphicsLevelButton.gameObject.SetActive(false);
            creditsButton.gameObject.SetActive(false);
            userConsentButton.gameObject.SetActive(false);
            restorePurchasesButton.gameObject.SetActive(false);
            removeAdsButton.gameObject.SetActive(false);

            // Show this GameObject.
            getMoreCoinsButton.gameObject.SetActive(true);
        } else
        {
            // If closed, open everything.
            if (PlayerPrefs.GetInt("soundEnabled", 1) == 1)
            {
                soundOnButton.gameObject.SetActive(true);
            } else
            {
                soundOffButton.gameObject.SetActive(true);
            }

            graphicsLevelButton.gameObject.SetActive(true);

            creditsButton.gameObject.SetActive(true);

            userConsentButton.gameObject.SetActive(true);

            restorePurchasesButton.gameObject.SetActive(true);

            if (!PlayerPrefsX.GetBool("adsRemoved", false))
            {
                removeAdsButton.gameObject.SetActive(true);
            }

            // Hide this GameObject.
            getMoreCoinsButton.gameObject.SetActive(false);
        }

        isMenuOpen = !isMenuOpen;
    }

    /// <summary>
    /// EnableSound and DisableSound store the setting, swap the two buttons and then have
    /// musicPlayer re-read the volume.
    /// </summary>
    public void EnableSound()
    {
        PlayerPrefs.SetInt("soundEnabled", 1);
        soundOnButton.gameObject.SetActive(true);
        soundOffButton.gameObject.SetActive(false);
        soundEffectsManager.PlayMenuSound();

        // Update music volume.
        musicPlayer.UpdateMusicVolume();
    }

    public void DisableSound()
    {
        PlayerPrefs.SetInt("soundEnabled", 0);
        soundOnButton.gameObject.SetActive(false);
        soundOffButton.gameObject.SetActive(true);
        soundEffectsManager.PlayMenuSound();

        // Update music volume.
        musicPlayer.UpdateMusicVolume();
    }

    public void SwitchGraphicsLevel()
    {
        mainCamera.SwitchGraphicsLevel();
        soundEffectsManager.PlayMenuSound();
    }

    public void RemoveAdsButtonTapped()
    {
        soundEffectsManager.PlayMenuSound();
        purchaser.BuyRemoveAds();
    }

    public void RestorePurchasesButtonTapped()
    {
        soundEffectsManager.PlayMenuSound();
        purchaser.RestorePurchases();
    }

    /// <summary>
    /// The share and restart buttons are hidden before the capture so they do not appear in the
    /// screenshot.
    /// </summary>
    public void Share()
    {
        // Hide those GameObjects.
        shareButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);

        StartCoroutine(TakeSSAndShare());
    }

    IEnumerator TakeSSAndShare()
    {
        // ReadPixels must run after rendering ends, so the coroutine waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();

        Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ss.Apply();

        // The PNG goes to Application.temporaryCachePath and is overwritten on each share.
        string filePath = Path.Combine(Application.temporaryCachePath, "screenshot.png");
        File.WriteAllBytes(filePath, ss.EncodeToPNG());

        // To avoid memory leaks
        Destroy(ss);

        NatShare.Share(ss, "I just made a score of " + currentScore + " at Tracky Ball! https://trackyball.example/download");

        // Show the GameObjects again.
        shareButton.gameObject.SetActive(true);
        restartButton.gameObject.SetActive(true);
    }

    public void OpenCredits()
    {
        soundEffectsManager.PlayMenuSound();
        creditsView.gameObject.SetActive(true);
    }

    /// <summary>
    /// "npa" stores 1 for No and 2 for Yes; 0 means not yet asked, which AskUserConsent checks.
    /// </summary>
    public void ShowUserConsentPopup()
    {
        soundEffectsManager.PlayMenuSound();

        // Create a popup.
        MNPopup p = new MNPopup("Personalized Ads", "Do you want to see personalized ads?");
        p.AddAction("No", () =>
        {
            // Don't want personalized ads.
            PlayerPrefs.SetInt("npa", 1);
        });
        p.AddAction("Yes", () =>
        {
            // Want personalized ads.
            PlayerPrefs.SetInt("npa", 2);
        });
        p.Show();
    }

    /// <summary>
    /// On first launch the owned list is just ball 1; GiftCanvasController appends picked balls
    /// without checking, so the list can hold repeats.
    /// </summary>
    void InitBallsArray()
    {
        // Only init on first start.
        if (!PlayerPrefs.HasKey("ballsArray"))
        {
            List<int> ballsArray = new List<int>() { 1 };
            PlayerPrefsX.SetIntArray("ballsArray", ballsArray.ToArray());
        }
    }

    /// <summary>
    /// A one-shot flag: if set, the menu opens once and the flag is cleared.
    /// </summary>
    void CheckIfShouldShowMenu()
    {
        if (PlayerPrefsX.GetBool("shouldShowMenu", false))
        {
            // Show menu and reset the value.
            ToggleMenu();
            PlayerPrefsX.SetBool("shouldShowMenu", false);
        }
    }

    /// <summary>
    /// y 0.501 places the plane just above y 0.5; a best score of 0 hides it.
    /// </summary>
    public void SetHighScorePlanePosition()
    {
        if (previousScore != 0)
        {
            // Set the high score's plane position.
            Vector3 spawnPoint = new Vector3(0, 0.501f, previousScore);
            highScorePlane.transform.position = spawnPoint;
        } else
        {
            // If there is no high score, hide the plane!
            highScorePlane.SetActive(false);
        }
    }

    public void OpenBallsGrid()
    {
        soundEffectsManager.PlayMenuSound();
        ballsGrid.gameObject.SetActive(true);
    }

    public void CloseBallsGrid()
    {
        soundEffectsManager.PlayMenuSound();
        ballsGrid.gameObject.SetActive(false);
    }

    /// <summary>
    /// No upper limit; the new total is shown and the coin sound plays.
    /// </summary>
    public void AddCoins(int number)
    {
        int coins = PlayerPrefs.GetInt("coins", 0);
        coins += number;
        PlayerPrefs.SetInt("coins", coins);
        coinText.text = coins.ToString();

        // Play coin sound as well.
        coinAudioSource.Play();
    }

    /// <summary>
    /// Clamped at zero: with 60 coins, using 100 leaves 0. GiftCanvasController calls this with 100
    /// when a gift is opened.
    /// </summary>
    public void UseCoins(int number)
    {
        int coins = PlayerPrefs.GetInt("coins", 0);
        coins -= number;
        if (coins < 0)
        {
            coins = 0;
        }
        PlayerPrefs.SetInt("coins", coins);
        coinText.text = coins.ToString();
    }

    /// <summary>
    /// The 100 threshold equals the amount GiftCanvasController takes when a gift is opened.
    /// </summary>
    void DisplayGiftButton()
    {
        int amount = PlayerPrefs.GetInt("coins", 0);
        if (amount >= 100)
        {
            giftButton.gameObject.SetActive(true);
        } else
        {
            giftButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the index, destroys the listed rows and spawns three new rows at z 0, 20 and 40; only
    /// the third gets obstacles, since the check uses the index before the increment.
    /// </summary>
    void ReloadGrounds()
    {
        groundIndex = 0;
        for (int i=0; i < initialGrounds.Count; i++)
        {
            GameObject groundToDestroy = initialGrounds[i];
            Destroy(groundToDestroy);
        }

        for (int i = 0; i < 3; i++)
        {
            GameObject initialGround = SetSpawnNewGround();
            initialGrounds.Add(initialGround);
        }
    }

    /// <summary>
    /// Same pattern for terrain: three new pieces at z 0, 58 and 116, with the middle one mirrored.
    /// </summary>
    void ReloadTerrains()
    {
        terrainIndex = 0;
        for (int i = 0; i < initialTerrains.Count; i++)
        {
            GameObject terrainToDestroy = initialTerrains[i];
            Destroy(terrainToDestroy);
        }

        for (int i = 0; i < 3; i++)
        {
            GameObject initialTerrain = SetSpawnNewTerrain();
            initialTerrains.Add(initialTerrain);
        }
    }

    public void RefreshCrownColor()
    {
        bestScoreText.text = "<sprite index=0 tint=" + currentCrownColor + "> " + previousScore;
    }

    // Sets up canvases to manage the ad banner height 
    public void SetUpCanvases()
    {
        // Only on Android and iPhone; elsewhere the offsets stay as authored. While ads are shown,
        // the main canvases are raised 90 units and the scroll views 110 units.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (!PlayerPrefsX.GetBool("adsRemoved", false))
            {
                // Ads aren't removed.
                canvasUI.GetComponent<RectTransform>().offsetMin = new Vector2(0, 90);
                giftCanvasChild.GetComponent<RectTransform>().offsetMin = new Vector2(0, 90);
                ballsPanelScrollView.GetComponent<RectTransform>().offsetMin = new Vector2(0, 110);
                showViewScrollView.GetComponent<RectTransform>().offsetMin = new Vector2(0, 110);
            } else
            {
                // Ads are removed. Use full screen.
                canvasUI.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                giftCanvasChild.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                ballsPanelScrollView.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                showViewScrollView.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);

                // Hide banners if any.
                adMobManager.HideBanner();
            }
        }
    }

    /// <summary>
    /// ShowGiftCanvas and HideGiftCanvas set the music flags and swap canvasUI for giftCanvas.
    /// </summary>
    public void ShowGiftCanvas()
    {
        // Fade music.
        musicPlayer.shouldFadeMusic = true;

        // Hide UI canvas.
        canvasUI.gameObject.SetActive(false);

        // Show Gift Controller canvas.
        giftCanvas.gameObject.SetActive(true);
    }

    public void HideGiftCanvas()
    {
        // Unfade music.
        musicPlayer.shouldFadeMusic = false;
        musicPlayer.shouldUnfadeMusic = true;

        // Show UI canvas.
        canvasUI.gameObject.SetActive(true);

        // Hide Gift controller canvas.
        giftCanvas.gameObject.SetActive(false);
    }

    public void AskUserConsent()
    { 
        // Shows the consent canvas only while "npa" is still 0.
        if (PlayerPrefs.GetInt("npa", 0) == 0)
        {
            // Ask only if haven't done before.
            userConsentCanvas.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only enables the shop view.
    /// </summary>
    public void ShowShop()
    {
        // Enable shop view.
        shopView.gameObject.SetActive(true);
    }
    
}
