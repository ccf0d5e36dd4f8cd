/*
 * Destroys this terrain piece once the player is more than 40 units ahead of it on z, then asks
 * the game controller for new terrain. For example, a piece at z 100 goes once the player passes z
 * 140.
 */
using UnityEngine;

public class TerrainManager : MonoBehaviour {

	private PlayerManager player;
	private GameController gameController;

	void Start () {
		GameObject playerObject = GameObject.FindWithTag("Player");
		if (playerObject != null) {
			player = playerObject.GetComponent <PlayerManager>();
		}

		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
		if (gameControllerObject != null) {
			gameController = gameControllerObject.GetComponent <GameController>();
		}
	}

	void Update () {
		if (player.transform.position.z > transform.position.z + 40) {
			Destroy(gameObject);
			gameController.SetSpawnNewTerrain();
		}
	}
}
