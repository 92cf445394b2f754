/*
 * Spawns one flare clone per configured container, hides it, and while switched on keeps each
 * clone between its container and the main camera, turned to match the camera. prepare must run
 * first, because toggle and Update use the flare and renderer fields it fills.
 */
using UnityEngine;

[System.Serializable]
public class GameStopFlare {
	public Transform container;
	public Transform flare;
	public MeshRenderer renderer;
}

public class GameFlareController : MonoBehaviour {
	public GameStopFlare[] flares;

	public GameObject flarePrefab;

	private bool _isOn = false;

	public void prepare () {
		for (int i = 0; i < flares.Length; ++i) {
			GameObject clone = GameObject.Instantiate(flarePrefab) as GameObject;

			flares[i].flare = clone.transform;
			flares[i].renderer = clone.GetComponent<MeshRenderer>();
			clone.transform.parent = flares[i].container;
			flares[i].renderer.enabled = false;
		}
	}

	public void toggle (bool isOn) {
		// Renderers are touched only when the state changes, so repeated calls with the same value
		// do nothing.
		if (_isOn != isOn) {
			_isOn = isOn;

			foreach (GameStopFlare flare in flares) {
				flare.renderer.enabled = isOn;
			}
		}
	}

	void Update () {	
		if (_isOn) {
			foreach (GameStopFlare flare in flares) {
				// Places the flare 0.45 units from its container, along the direction toward the
				// camera.
				flare.flare.position = flare.container.position + (Camera.main.transform.position - flare.container.position).normalized * 0.45f;
				flare.flare.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, Camera.main.transform.eulerAngles.y, -Camera.main.transform.eulerAngles.z);
			}
		}
	}
}
