/*
 * Each ground segment looks up the player and the game controller when it starts. Once the
 * controller's groundIndex is above 3, it may place one boost and one coin on itself at random.
 * Every frame it compares its own z with the player's. When the player is more than 25 units
 * ahead, it destroys itself along with any boost or coin it placed, then calls SetSpawnNewGround
 * on the controller.
 */
using UnityEngine;

public class GroundManager : MonoBehaviour
{
    public GameObject boost;

    public GameObject coin;

    private PlayerManager player;

    private GameController gameController;

    private GameObject boostObject;

    private GameObject coinObject;

    [HideInInspector]
    public Material currentBoostMaterial;

    /// <summary>
    /// There are seven lane positions, index 0 to 6, each picked with Random.Range(0, 7), whose
    /// upper bound is exclusive. The boost z values are offsets from the segment's own z.
    /// </summary>
    private float[] possibleXBoostValues = new float[] { -3.865f, -2.569f, -1.276f, 0.0f, 1.276f, 2.569f, 3.865f };
    private float[] possibleZBoostValues = new float[] { -8.6f, -5.7f, -2.9f, 0, 2.8f, 5.7f, 8.6f };

    private float[] possibleXCoinValues = new float[] { -3.9f, -2.6f, -1.3f, 0.0f, 1.3f, 2.6f, 3.9f };

    void Start()
    {
        GameObject playerGameObject = GameObject.FindWithTag("Player");
        if (playerGameObject != null)
        {
            player = playerGameObject.GetComponent<PlayerManager>();
        }

        GameObject gameControllerGameObject = GameObject.FindWithTag("GameController");
        if (gameControllerGameObject != null)
        {
            gameController = gameControllerGameObject.GetComponent<GameController>();
        }

        if (gameController.groundIndex > 3)
        {
            SpawnBoost();
            SpawnCoin();
        }
    }

    void Update()
    {
        if (player.transform.position.z > this.transform.position.z + 25.0f)
        {
            // Destroy is deferred to the end of the frame, so the lines below still run and the
            // placed boost and coin go with the segment.
            Destroy(this.gameObject);

            if (boostObject != null)
            {
                Destroy(boostObject);
            }
            if (coinObject != null)
            {
                Destroy(coinObject);
            }

            gameController.SetSpawnNewGround();
        }
    }

    void SpawnBoost()
    {
        // Random.Range(0, 4) yields 0 to 3, so a boost appears on about one segment in four.
        int shouldSpawnBoost = Random.Range(0, 4);

        if (shouldSpawnBoost == 0)
        {
            int randomXValueIndex = Random.Range(0, 7);
            float xValue = possibleXBoostValues[randomXValueIndex];
            float yValue = 0.51f;
            int randomZValueIndex = Random.Range(0, 7);
            float zValue = this.transform.position.z + possibleZBoostValues[randomZValueIndex];
            Vector3 boostSpawnPos = new Vector3(xValue, yValue, zValue);

            boostObject = Instantiate(boost, boostSpawnPos, Quaternion.identity);
            Renderer boostModelRenderer = boostObject.GetComponent<Renderer>();
            boostModelRenderer.material = currentBoostMaterial;
        }
    }

    void SpawnCoin()
    {
        // Range(0, 3) yields 0 to 2, so about one segment in three gets a coin. Its z is any float
        // within 9.5 units of the segment's z, unlike the fixed boost offsets.
        int shouldSpawnCoin = Random.Range(0, 3);

        if (shouldSpawnCoin == 0)
        {
            int randomXValueIndex = Random.Range(0, 7);
            float xValue = possibleXCoinValues[randomXValueIndex];
            float yValue = 0.538f;
            float zValue = this.transform.position.z + Random.Range(-9.5f, 9.5f);
            Vector3 coinSpawnPos = new Vector3(xValue, yValue, zValue);

            coinObject = Instantiate(coin, coinSpawnPos, Quaternion.Euler(new Vector3(90, 0, 0)));
        }
    }
}
