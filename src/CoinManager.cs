/*
 * When the tagged player enters this trigger, the coin destroys itself and adds one coin to the
 * GameController.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{

    private GameController gameController;

    private bool coinPicked = false;

    void Start()
    {
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // Destroy waits until the end of the frame, so the flag stops a second trigger in that
            // frame from counting twice.
            if (!coinPicked)
            {
                Destroy(this.gameObject);
                gameController.AddCoins(1);
                coinPicked = true;
            }      
        }
    }
}
