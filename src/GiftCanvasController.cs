using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftCanvasController : MonoBehaviour
{
    public GameObject ball; // Display the new ball that player has received.
    public GameObject gift; // Display the current gift to unpack.
    public Button getButton; // Lets player open the gift.
    public Button useButton; // Lets player use the new ball.
    public Button continueButton; // Lets player continue the game.
    public CanvasGroup whiteView; // Used to create a white fade at the beginning, that fades to transparent.

    public BallsGrid ballsGrid; // Needs ballsGrid to know the actual ball order.

    GameController gameController;
    SoundEffectsManager soundEffectsManager;

    int pickedBall;

    bool shouldFadeWhiteView, shouldUnfadeWhiteView;
    

    // Start is called before the first frame update
    void Start()
    {
        // First, get all required components.
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }

        GameObject soundEffectsManagerObject = GameObject.FindWithTag("SoundEffectsManager");
        if (soundEffectsManagerObject != null)
        {
            soundEffectsManager = soundEffectsManagerObject.GetComponent<SoundEffectsManager>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Always rotate the ball, so that it looks better.
        ball.transform.Rotate(0, 0, 30 * Time.deltaTime);

        CheckIfShouldUnfadeWhiteView();
        CheckIfShouldFadeWhiteView();
    }

    public void GetButtonTapped()
    {
        soundEffectsManager.PlayMenuSound();

        // Unfade white view.
        shouldUnfadeWhiteView = true;

        // Here, the gift was opened. Every gift has a random ball.
        gameController.UseCoins(100);

        // Unlock ball.
        UnlockRandomBall();

        // Now hide the gift and GetButton, and display the ball with a continue and use buttons.
        gift.gameObject.SetActive(false);
        getButton.gameObject.SetActive(false);
        ball.gameObject.SetActive(true);
        continueButton.gameObject.SetActive(true);
        useButton.gameObject.SetActive(true);
    }

    public void ContinueButtonTapped()
    {
        // Tapped the continue button, restart the game without using the new ball.
        gameController.RestartGame();
    }

    public void UseButtonTapped()
    {
        // You can now use your new ball right away.
        PlayerPrefs.SetInt("ball", pickedBall);
        gameController.RestartGame();
    }

    void UnlockRandomBall()
    {
        int ballsAmount = ballsGrid.balls.Length;

        // Pick a random ball based on ballsAmount.
        // Players can't unlock the default ball, so the minimum is always two.
        pickedBall = UnityEngine.Random.Range(2, ballsAmount + 1);

        // Get current ints.
        int[] ints = PlayerPrefsX.GetIntArray("ballsArray");

        // Convert it to a list for easy modfication.
        List<int> ballsList = new List<int>(ints);

        // Add the new ball.
        ballsList.Add(pickedBall);

        // Re-convert to array.
        int[] ballsArray = ballsList.ToArray();

        // Save all of them.
        PlayerPrefsX.SetIntArray("ballsArray", ballsArray);

        // Set the appropriate material.
        SetBallMaterial();
    }

    void SetBallMaterial()
    {
        Renderer ballRenderer = ball.GetComponent<Renderer>();
        ballRenderer.material = ballsGrid.balls[pickedBall - 1].material;
    }

    void CheckIfShouldFadeWhiteView()
    {
        if (shouldFadeWhiteView)
        {
            if (whiteView.alpha > 0)
            {
                whiteView.alpha -= 0.5f * Time.deltaTime;
            }

            if (whiteView.alpha <= 0)
            {
                shouldFadeWhiteView = false;
            }
        }
    }

    void CheckIfShouldUnfadeWhiteView()
    {
        if (shouldUnfadeWhiteView)
        {
            if (whiteView.alpha < 1)
            {
                whiteView.alpha += 14 * Time.deltaTime;
            }

            if (whiteView.alpha >= 1)
            {
                shouldUnfadeWhiteView = false;
                shouldFadeWhiteView = true;
            }
        }
    }
}
