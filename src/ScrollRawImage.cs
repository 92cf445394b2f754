using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the texture of the RawImage on its object while enabled.
/// </summary>
public class ScrollRawImage : MonoBehaviour
{
	public Vector2 speed = new Vector2(0.2f, 0f);
	private RawImage image;

	void Update()
	{
		if (image == null)
		{
			image = GetComponent<RawImage>();
		}
		Rect rect = image.uvRect;
		// the texture repeats, so the offset stays within 0..1
		rect.x += speed.x * Time.deltaTime;
		rect.y += speed.y * Time.deltaTime;
		rect.x -= Mathf.Floor(rect.x);
		rect.y -= Mathf.Floor(rect.y);
		image.uvRect = rect;
	}
}
