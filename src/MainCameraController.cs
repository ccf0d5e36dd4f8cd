/*
 * Applies one of five graphics levels to the camera's post-processing, the HUD colors and sprites,
 * and the ground, boost and crown values held by the game controller. Start picks a
 * post-processing profile by platform, then applies the level saved under "graphicsLevel", where 0
 * means none has been chosen. SwitchGraphicsLevel only advances the saved level and reloads the
 * scene, so the new level takes effect through Start in the reloaded scene. Every level method
 * writes the same UI and controller fields, so a later call fully replaces an earlier one.
 * SetGraphicsLevel ends by asking the controller to refresh the crown color.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using TMPro;

public class MainCameraController : MonoBehaviour
{
    public Text coinText;

    public Text scoreText;

    public TextMeshProUGUI bestScoreText;

    public Image graphicsLevelImage;

    public Sprite level1;

    public Sprite level2;

    public Sprite level3;

    public Sprite level4;

    public Sprite level5;

    public Image boost1;

    public Image boost2;

    public Image boost3;

    public Image boost4;

    public Material lowGroundMaterial;

    public Material highGroundMaterial;

    public Material lowBoostMaterial;

    public Material highBoostMaterial;

    public PostProcessProfile mobileProfile;
    public PostProcessProfile mobileHighProfile;
    public PostProcessProfile desktopProfile;

    private PostProcessLayer postProcessLayer;
    private PostProcessVolume postProcessVolume;

    private GameController gameController;

    void Start()
    {
        GameObject gameControllerGameObject = GameObject.FindWithTag("GameController");
        if (gameControllerGameObject != null)
        {
            gameController = gameControllerGameObject.GetComponent<GameController>();
        }

        postProcessLayer = GetComponent<PostProcessLayer>();
        postProcessVolume = GetComponent<PostProcessVolume>();

        // Only Android and iPhone players count as mobile here. Every other platform, the editor
        // included, gets the desktop profile.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            postProcessVolume.profile = mobileProfile;
        }
        else
        {
            postProcessVolume.profile = desktopProfile;
        }

        // A saved level of 0 is resolved inside SetGraphicsLevel to a platform default.
        int graphicsLevel = PlayerPrefs.GetInt("graphicsLevel", 0);
        SetGraphicsLevel(graphicsLevel);
    }

    /// <summary>
    /// Switches the layer and the volume together. Levels 1 to 3 pass false and levels 4 and 5 pass
    /// true.
    /// </summary>
    public void SetPostProcessingEnabled(bool enabled)
    {
        this.postProcessLayer.enabled = enabled;
        this.postProcessVolume.enabled = enabled;
    }

    /// <summary>
    /// Cycles the saved level 1, 2, 3, 4, 5, then back to 1. An unset level of 0 becomes 1, so the
    /// first switch leaves the automatic choice behind for good.
    /// </summary>
    public void SwitchGraphicsLevel()
    {
        int graphicsLevel = PlayerPrefs.GetInt("graphicsLevel", 0);

        if (graphicsLevel < 5)
        {
            graphicsLevel += 1;
        }
        else
        {
            graphicsLevel = 1;
        }

        PlayerPrefsX.SetBool("shouldShowMenu", true);
        PlayerPrefs.SetInt("graphicsLevel", graphicsLevel);
        // Reloading the active scene reruns Start, which reads back the level saved just above, so
        // both writes must come first.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void SetGraphicsLevel(int graphicsLevel)
    {
        // -1 stands for "use the saved level", letting callers reapply it without reading
        // PlayerPrefs themselves.
        if (graphicsLevel == -1)
        {
            graphicsLevel = PlayerPrefs.GetInt("graphicsLevel", 0);
        }

        // Level 0, the unchosen default, maps to level 2 on Android and to level 4 everywhere
        // else, iPhone included. Values above 5 or below -1 match no branch and leave the visuals
        // unchanged.
        if (graphicsLevel == 0)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                SetSecondGraphicsLevel();
            }
            else
            {
                SetFourthGraphicsLevel();
            }
        }
        else if (graphicsLevel == 1)
        {
            SetFirstGraphicsLevel();
        }
        else if (graphicsLevel == 2)
        {
            SetSecondGraphicsLevel();
        }
        else if (graphicsLevel == 3)
        {
            SetThirdGraphicsLevel();
        }
        else if (graphicsLevel == 4)
        {
            SetFourthGraphicsLevel();
        }
        else if (graphicsLevel == 5)
        {
            SetFifthGraphicsLevel();
        }

        // Runs after the level method, so the controller sees the currentCrownColor just written.
        // It also runs when no branch matched.
        gameController.RefreshCrownColor();
    }

    /// <summary>
    /// Levels 1, 2 and 3 set identical colors and the low materials and differ only in the level
    /// sprite. They leave whatever profile is assigned in place, but disabled.
    /// </summary>
    void SetFirstGraphicsLevel()
    {
        SetPostProcessingEnabled(false);
        graphicsLevelImage.sprite = level1;
        scoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        bestScoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        coinText.color = new Color(0.898f, 0.737f, 0.411f, 1);
        // This hex RGBA string is the same grey as the text colors above; for example, 0x82 / 255
        // ≈ 0.51.
        gameController.currentCrownColor = "#828580FF";
        boost1.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost2.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost3.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost4.color = new Color(0.51f, 0.522f, 0.502f, 1);
        gameController.currentGroundMaterial = lowGroundMaterial;
        gameController.currentBoostMaterial = lowBoostMaterial;
    }

    void SetSecondGraphicsLevel()
    {
        SetPostProcessingEnabled(false);
        graphicsLevelImage.sprite = level2;
        scoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        bestScoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        coinText.color = new Color(0.898f, 0.737f, 0.411f, 1);
        gameController.currentCrownColor = "#828580FF";
        boost1.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost2.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost3.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost4.color = new Color(0.51f, 0.522f, 0.502f, 1);
        gameController.currentGroundMaterial = lowGroundMaterial;
        gameController.currentBoostMaterial = lowBoostMaterial;
    }

    void SetThirdGraphicsLevel()
    {
        SetPostProcessingEnabled(false);
        graphicsLevelImage.sprite = level3;
        scoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        bestScoreText.color = new Color(0.51f, 0.522f, 0.502f, 1);
        coinText.color = new Color(0.898f, 0.737f, 0.411f, 1);
        gameController.currentCrownColor = "#828580FF";
        boost1.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost2.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost3.color = new Color(0.51f, 0.522f, 0.502f, 1);
        boost4.color = new Color(0.51f, 0.522f, 0.502f, 1);
        gameController.currentGroundMaterial = lowGroundMaterial;
        gameController.currentBoostMaterial = lowBoostMaterial;
    }

    void SetFourthGraphicsLevel()
    {
        // The profile is set again because an earlier level 5 call may have assigned
        // mobileHighProfile. On mobile, level 4 always returns to mobileProfile.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            postProcessVolume.profile = mobileProfile;
        }
        else
        {
            postProcessVolume.profile = desktopProfile;
        }

        SetPostProcessingEnabled(true);
        graphicsLevelImage.sprite = level4;
        scoreText.color = new Color(0.325f, 0.325f, 0.325f, 1);
        bestScoreText.color = new Color(0.325f, 0.325f, 0.325f, 1);
        coinText.color = new Color(0.875f, 0.659f, 0.227f, 1);
        gameController.currentCrownColor = "#535353FF";
        boost1.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost2.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost3.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost4.color = new Color(0.757f, 0.757f, 0.757f, 1);
        gameController.currentGroundMaterial = highGroundMaterial;
        gameController.currentBoostMaterial = highBoostMaterial;
    }

    /// <summary>
    /// Same as level 4, except that Android and iPhone players get mobileHighProfile. Other
    /// platforms get the same desktop profile as level 4.
    /// </summary>
    void SetFifthGraphicsLevel()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            postProcessVolume.profile = mobileHighProfile;
        }
        else
        {
            postProcessVolume.profile = desktopProfile;
        }

        SetPostProcessingEnabled(true);
        graphicsLevelImage.sprite = level5;
        scoreText.color = new Color(0.325f, 0.325f, 0.325f, 1);
        bestScoreText.color = new Color(0.325f, 0.325f, 0.325f, 1);
        coinText.color = new Color(0.875f, 0.659f, 0.227f, 1);
        gameController.currentCrownColor = "#535353FF";
        boost1.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost2.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost3.color = new Color(0.757f, 0.757f, 0.757f, 1);
        boost4.color = new Color(0.757f, 0.757f, 0.757f, 1);
        gameController.currentGroundMaterial = highGroundMaterial;
        gameController.currentBoostMaterial = highBoostMaterial;
    }
}
