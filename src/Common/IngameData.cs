using System;

namespace Common
{
	/// <summary>
	/// A recorded race event at Time seconds of race time. DataType: 1 crash, 2 multiplier
	/// changed, 3 finished, 4 nitro changed. The fields of every kind sit here so that any event
	/// goes over the wire in one flat form.
	/// </summary>
	[Serializable]
	public class IngameData
	{
		public float Time;
		public int DataType;
		public int AIIndex;
		public CollisionType CollisionType;
		public bool CarCrashed;
		public int Multiplier;
		public bool isOn;

		public IngameData(float time, int dataType)
		{
			Time = time;
			DataType = dataType;
		}

		// The event as its own kind; null for a kind this game does not know.
		public IngameData ToKind()
		{
			switch (DataType) {
				case 1: return new IngameDataCrash(Time, AIIndex, CollisionType, CarCrashed);
				case 2: return new IngameDataMultiplierChanged(Time, Multiplier);
				case 3: return new IngameDataFinished(Time);
				case 4: return new IngameDataNitroChanged(Time, isOn);
				default: return null;
			}
		}
	}

	public class IngameDataCrash : IngameData
	{
		public IngameDataCrash(float time, int aiIndex, CollisionType collisionType, bool carCrashed) : base(time, 1)
		{
			AIIndex = aiIndex;
			CollisionType = collisionType;
			CarCrashed = carCrashed;
		}
	}

	public class IngameDataMultiplierChanged : IngameData
	{
		public IngameDataMultiplierChanged(float time, int multiplier) : base(time, 2)
		{
			Multiplier = multiplier;
		}
	}

	public class IngameDataFinished : IngameData
	{
		public IngameDataFinished(float time) : base(time, 3)
		{
		}
	}

	public class IngameDataNitroChanged : IngameData
	{
		public IngameDataNitroChanged(float time, bool isOn) : base(time, 4)
		{
			this.isOn = isOn;
		}
	}
}
