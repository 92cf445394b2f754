using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Something sold in the garage for one bike; index is its place in the bike's list and is the
/// key of its purchase and selection in DataController.
/// </summary>
[Serializable]
public class GarageItem
{
	public int price;
	public int levelLock;
	[NonSerialized]
	public int index;
	[NonSerialized]
	public GameObject relatedGameObject;
	[NonSerialized]
	public Image isselected;
}

[Serializable]
public class CarColor : GarageItem
{
	public Color color;
}

[Serializable]
public class CarDecal : GarageItem
{
	public string folder;
}

[Serializable]
public class CarTire : GarageItem
{
	public Color color;
}
