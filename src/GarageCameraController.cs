using UnityEngine;

/// <summary>
/// Sits on the menu camera and moves it to the preset of the shown screen: play now, garage or the tire close-up.
/// </summary>
public class GarageCameraController : MonoBehaviour
{
	private static GarageCameraController _instance;
	public static GarageCameraController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GarageCameraController>();
			}
			return _instance;
		}
	}

	// presets in CameraType order: PLAYNOW, GARAGE, TIRE
	private static readonly Vector3[] positions = { new Vector3(-2.5f, 1.2f, -4f), new Vector3(0f, 1.5f, -4.5f), new Vector3(1.4f, 0.5f, -1.2f) };
	private static readonly Vector3[] angles = { new Vector3(8f, 30f, 0f), new Vector3(12f, 0f, 0f), new Vector3(10f, -45f, 0f) };

	void Awake()
	{
		setCameraType(CameraType.PLAYNOW);
	}

	public void setCameraType(CameraType type)
	{
		transform.localPosition = positions[(int)type];
		transform.localEulerAngles = angles[(int)type];
	}
}
