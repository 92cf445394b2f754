using System;

[Serializable]
public class CameraSettings
{
	public CameraMode mode = CameraMode.CHASE_CAM;
}
