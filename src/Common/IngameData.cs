using System;

namespace Common
{
	/// <summary>
	/// A recorded race event at Time seconds of race time. DataType: 1 crash, 2 multiplier
	/// changed, 3 finished, 4 nitro changed.
	/// </summary>
	public class IngameData
	{
		public float Time;
		public int DataType;

		public IngameData(float time, int dataType)
		{
			Time = time;
			DataType = dataType;
		}

		public virtual IngameRecord ToRecord()
		{
			return new IngameRecord { Time = Time, DataType = DataType };
		}
	}

	public class IngameDataCrash : IngameData
	{
		public int AIIndex;
		public CollisionType CollisionType;
		public bool CarCrashed;

		public IngameDataCrash(float time, int aiIndex, CollisionType collisionType, bool carCrashed) : base(time, 1)
		{
			AIIndex = aiIndex;
			CollisionType = collisionType;
			CarCrashed = carCrashed;
		}

		public override IngameRecord ToRecord()
		{
			IngameRecord record = base.ToRecord();
			record.AIIndex = AIIndex;
			record.CollisionType = CollisionType;
			record.CarCrashed = CarCrashed;
			return record;
		}
	}

	public class IngameDataMultiplierChanged : IngameData
	{
		public int Multiplier;

		public IngameDataMultiplierChanged(float time, int multiplier) : base(time, 2)
		{
			Multiplier = multiplier;
		}

		public override IngameRecord ToRecord()
		{
			IngameRecord record = base.ToRecord();
			record.Multiplier = Multiplier;
			return record;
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
		public bool isOn;

		public IngameDataNitroChanged(float time, bool isOn) : base(time, 4)
		{
			this.isOn = isOn;
		}

		public override IngameRecord ToRecord()
		{
			IngameRecord record = base.ToRecord();
			record.isOn = isOn;
			return record;
		}
	}

	/// <summary>
	/// Any event as one flat record, the form that goes over the wire.
	/// </summary>
	[Serializable]
	public class IngameRecord
	{
		public float Time;
		public int DataType;
		public int AIIndex = -1;
		public CollisionType CollisionType;
		public bool CarCrashed;
		public int Multiplier = 1;
		public bool isOn;

		public IngameData ToData()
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
}
