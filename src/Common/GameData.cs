using System;
using System.Collections.Generic;

namespace Common
{
	[Serializable]
	public class Opponent
	{
		public int Id;
		public string Name;
	}

	/// <summary>
	/// One rider's race: CarData holds four floats per 0.1 s sample (race time, x, z, speed in
	/// km/h); Events the recorded events in time order.
	/// </summary>
	[Serializable]
	public class MultiplayerData
	{
		public List<float> CarData = new List<float>();
		public List<IngameData> Events = new List<IngameData>();
		int nextEvent;

		public bool HasIngameDataLeft {
			get { return nextEvent < Events.Count; }
		}

		public IngameData GetNextIngameData()
		{
			return Events[nextEvent++].ToKind();
		}
	}

	/// <summary>
	/// A race as the server answers it (the opponent's ride, bike and looks) and as this game
	/// saves its own.
	/// </summary>
	[Serializable]
	public class GameData
	{
		public bool IsPlayer1;
		public bool SelfFinished;
		public Opponent Opponent = new Opponent();
		public MultiPlayerCarData Car;
		public MultiplayerData MultiplayerData = new MultiplayerData();
	}
}
