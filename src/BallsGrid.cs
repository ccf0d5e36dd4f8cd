/*
 * Builds the ball shop grid on Start with one BallCell per balls entry. A cell is tinted white and
 * marked unlocked when its index is in the saved unlocked array, otherwise it is gray and locked.
 */
using UnityEngine.UI;

public class BallsGrid : UnityEngine.MonoBehaviour
{
    public UnityEngine.CanvasGroup showView;

    public BallCell ballCell;

    public Ball[] balls;

    private int[] unlockedBalls;

    private void Start()
    {
        unlockedBalls = PlayerPrefsX.GetIntArray("ballsArray");

        Populate();
    }

    private void Populate() {
        for (int i = 0; i < balls.Length; i++) {

            var ball = balls[i];

            var cell = Instantiate(ballCell, transform);

            cell.GetComponent<Image>().sprite = ball.image;
            cell.ballIndex = ball.index;
            cell.shopView = showView;

            // Looks up ball.index, not the loop position i; IndexOf returns -1 when that index was
            // never unlocked.
            int pos = System.Array.IndexOf(unlockedBalls, ball.index);

            if (pos > -1)
            {
                cell.GetComponent<Image>().color = UnityEngine.Color.white;
                cell.isUnlocked = true;
            }
            else
            {
                cell.GetComponent<Image>().color = UnityEngine.Color.gray;
                cell.isUnlocked = false;
            }
        }
    }
}
