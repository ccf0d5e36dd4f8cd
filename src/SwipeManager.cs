/*
 * Reads a swipe through Input: press, move sideways, release. swipeDirection is Left or Right for
 * exactly the frame in which a horizontal swipe ends, and None otherwise.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour
{
    public static Swipe swipeDirection;

    public float minSwipeLength = 100f;

    private Vector2 firstPressPos;

    void Update()
    {
        swipeDirection = Swipe.None;

        if (Input.GetMouseButtonDown(0))
        {
            firstPressPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector2 currentSwipe = (Vector2)Input.mousePosition - firstPressPos;

            // Only a swipe far enough and more sideways than up or down counts.
            if (Mathf.Abs(currentSwipe.x) >= minSwipeLength && Mathf.Abs(currentSwipe.x) > Mathf.Abs(currentSwipe.y))
            {
                swipeDirection = currentSwipe.x < 0 ? Swipe.Left : Swipe.Right;
            }
        }
    }
}
