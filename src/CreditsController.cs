/*
 * Credits panel buttons. Each one plays the menu sound first, then either hides the panel or opens
 * an external page with Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsController : MonoBehaviour
{
    private SoundEffectsManager soundEffectsManager;

    // Start is called before the first frame update
    void Start()
    {
        GameObject effectsManager = GameObject.FindWithTag("SoundEffectsManager");
        if (effectsManager != null)
        {
            soundEffectsManager = effectsManager.GetComponent<SoundEffectsManager>();
        }
    }

    public void CloseButtonTapped()
    {
        soundEffectsManager.PlayMenuSound();
        // Only deactivates the panel, so activating the object shows it again.
        this.gameObject.SetActive(false);
    }

    public void TwitterButtonTapped()
    {
        soundEffectsManager.PlayMenuSound();
        Application.OpenURL("https://twitter.com/Telvivan");
    }

    public void LinkTapped()
    {
        soundEffectsManager.PlayMenuSound();
        Application.OpenURL("https://www.free-stock-music.com");
    }
}
