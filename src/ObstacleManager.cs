/*
 * Gives each obstacle one of two materials with equal chance when it starts, and destroys it once
 * it is more than 40 units below the player in y.
 */
using UnityEngine;

public class ObstacleManager : MonoBehaviour
{
    public Material mat1;

    public Material mat2;

    private PlayerManager player;

    void Start()
    {
        GameObject playerGameObject = GameObject.FindWithTag("Player");
        if (playerGameObject != null)
        {
            player = playerGameObject.GetComponent<PlayerManager>();
        }

        // Range(0, 2) returns only 0 or 1, so the two branches cover every result.
        int shouldHaveMat1 = Random.Range(0, 2);

        if (shouldHaveMat1 == 0)
        {
            GetComponent<Renderer>().material = mat1;
        }
        else if (shouldHaveMat1 == 1)
        {
            GetComponent<Renderer>().material = mat2;
        }
    }

    void Update()
    {
        if (this.transform.position.y < player.transform.position.y - 40.0f)
        {
            Destroy(this.gameObject);
        }
    }
}
