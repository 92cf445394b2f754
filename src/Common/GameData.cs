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
	/// km/h); Events the recorded events in time order, flat for the wire.
	/// </summary>
	[Serializable]
	public class MultiplayerData
	{
		public List<float> CarData = new List<float>();
		public List<IngameRecord> Events = new List<IngameRecord>();
		int nextEvent;

		public bool HasIngameDataLeft {
			get { return Events != null && nextEvent < Events.Count; }
		}

		/// <summary>
		/// The next event rebuilt as its own kind; null for a kind this game does not know.
		/// </summary>
		public IngameData GetNextIngameData()
		{
			return HasIngameDataLeft ? Events[nextEvent++].ToData() : null;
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
		public string Room;
		public Opponent Opponent = new Opponent();
		public MultiPlayerCarData Car;
		public MultiplayerData MultiplayerData = new MultiplayerData();
	}
}
