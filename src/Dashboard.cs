/*
 * Drives one in-car gauge from the CarController on this object or its nearest ancestor that has
 * one. Start climbs the hierarchy to find that controller and caches the indicator transform or
 * TextMesh for the chosen indicator type. Update then reads speed, RPM, gear or distance every
 * frame. Analog gauges rotate a needle about local Z, digital ones print the value, and bars scale
 * along local X.
 */
using UnityEngine;

public enum DashboardType { Speedometer, Rpm, Gear, Distance };
public enum IndicatorType { Analog, Digital, Bar };

public class Dashboard : MonoBehaviour {

	public DashboardType dashboardType;
	public IndicatorType indicatorType;
	public GameObject indicatorObj;
	
	[Header("For Analog Indicator")]
	public float minAngle;
	/// <summary>
	/// Bar indicators reuse minAngle and maxAngle as the range of their X scale.
	/// </summary>
	public float maxAngle = 180;
	public float maxValue = 100;

	Transform analog;
	TextMesh digital;
	Transform bar;

	CarController carController;

	void Start () 
	{
		Transform t = transform;
		// If no ancestor has a CarController, t becomes null and the next GetComponent call throws
		// NullReferenceException.
		while (t.GetComponent<CarController>() == null) {
			t = t.parent;
		}
		carController = t.GetComponent<CarController>();
		if (indicatorType == IndicatorType.Analog) {
			analog = indicatorObj.transform;		
		} else if (indicatorType == IndicatorType.Digital) {
			digital = indicatorObj.GetComponent<TextMesh>();
		} else if (indicatorType == IndicatorType.Bar) {
			bar = indicatorObj.transform;		
		}
	}

	void Update () 
	{
		if (indicatorType == IndicatorType.Analog) 
		{
			float value = 0;
			if (dashboardType == DashboardType.Speedometer)
				value = carController.currentSpeed;
			else if (dashboardType == DashboardType.Rpm)
				value = carController.currentRPM;
			
			// With minAngle 0, maxAngle 180 and maxValue 100, a speed of 50 sets Z to 90 degrees,
			// and 150 is clamped to 100, giving 180. Only speed and RPM drive the needle; Gear and
			// Distance leave it at minAngle.
			value = Mathf.Clamp(value, 0, maxValue);
			
			analog.localRotation = Quaternion.Euler(analog.localEulerAngles.x, analog.localEulerAngles.y, minAngle + (value / maxValue) * (maxAngle - minAngle));
		}
		else if (indicatorType == IndicatorType.Digital)
		{
			// Ceil rounds any fractional value up, so 0.1 shows as 1; distance is shown with two
			// decimals instead.
			if (dashboardType == DashboardType.Speedometer)
				digital.text = Mathf.Ceil(carController.currentSpeed).ToString();
			else if (dashboardType == DashboardType.Rpm)
				digital.text = Mathf.Ceil(carController.currentRPM).ToString();
			else if (dashboardType == DashboardType.Gear)
				digital.text = carController.currentGear.ToString();
			else if (dashboardType == DashboardType.Distance)
				digital.text = string.Format("{0:0.00}", carController.getDistance());
		}
		else if (indicatorType == IndicatorType.Bar)
		{
			float value = 0; 
			if (dashboardType == DashboardType.Speedometer)
				value = carController.currentSpeed;
			else if (dashboardType == DashboardType.Rpm)
				value = carController.currentRPM;
			else if (dashboardType == DashboardType.Gear)
				value = carController.currentGear;
			else if (dashboardType == DashboardType.Distance)
				value = carController.getDistance();
			
			value = Mathf.Clamp(value, 0, maxValue);
			// With minAngle 0, maxAngle 1 and maxValue 200, a speed of 100 gives an X scale of
			// 0.5; Y and Z keep their current scale.
			bar.localScale = new Vector3(Mathf.Lerp(minAngle, maxAngle, value/maxValue), bar.localScale.y, bar.localScale.z);
		}
	}
}
