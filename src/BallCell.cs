/*
 * A shop grid cell that either equips its ball or opens the shop view when tapped. BallsGrid sets
 * its index, unlock state and shop view when it creates the cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallCell : MonoBehaviour
{
    [HideInInspector]
    public int ballIndex;

    [HideInInspector]
    public bool isUnlocked;

    public CanvasGroup shopView;

    private PlayerManager player;

    private SoundEffectsManager soundEffectsManager;

    // Start is called before the first frame update
    void Start()
    {
        GameObject playerObj = GameObject.FindWithTag("Player");
        if(playerObj != null)
        {
            player = playerObj.GetComponent<PlayerManager>();
        }

        GameObject effectsManager = GameObject.FindWithTag("SoundEffectsManager");
        if (effectsManager != null)
        {
            soundEffectsManager = effectsManager.GetComponent<SoundEffectsManager>();
        }
    }

    public void BallSelected()
    {
        // Needs Start to have found the tagged sound manager and player, or these fields stay
        // null.
        soundEffectsManager.PlayMenuSound();
        if (isUnlocked)
        {
            // The choice is saved under "ball" before SetMaterial runs, and it persists across
            // sessions.
            PlayerPrefs.SetInt("ball", ballIndex);
            player.SetMaterial();
        }
        else
        {
            shopView.gameObject.SetActive(true);
        }
        
    }
}
