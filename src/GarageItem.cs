using System;
using UnityEngine;
using UnityEngine.UI;

// Sold in the garage for one bike; index, its place in the bike's list, keys its purchase and
// selection in DataController.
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
