using UnityEngine;

// Keeps the theme's road pieces (the children of this object) under and ahead of the player.
public class LevelController : MonoBehaviour
{
	private const float pieceLength = 100;

	public void resetLevel ()
	{
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild (i).position = new Vector3 (0, 0, i * pieceLength);
	}

	void Update ()
	{
		float playerZ = GameController.carController.transform.position.z;
		int count = transform.childCount;
		for (int i = 0; i < count; i++) {
			Transform piece = transform.GetChild (i);
			if (piece.position.z + pieceLength < playerZ - 20)
				piece.position += Vector3.forward * (count * pieceLength);
		}
	}
}
