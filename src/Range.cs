/*
 * Describes value ranges for 2D and 3D vectors, map coordinates and integers, each holding a min
 * and max as public serializable fields. Converting a percent to a value is a linear interpolation
 * from min to max. The reverse conversion and vector sampling are handed to CommonFunction.
 * RangeInt adds an invert flag that mirrors percentages, inclusive bounds checks, and random picks
 * that can skip one value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RangeVector2 {
	public Vector2 min;
	public Vector2 max;
	
	public RangeVector2(Vector2 min, Vector2 max) {
		this.min = min;
		this.max = max;
	}
	
	/// <summary>
	/// Each access builds a fresh RangeFloat from copies of the float components, so changing it
	/// does not alter this range.
	/// </summary>
	public RangeFloat X { get {return new RangeFloat(min.x, max.x, false);} }
	public RangeFloat Y { get {return new RangeFloat(min.y, max.y, false);} }
	
	/// <summary>
	/// Percent is not clamped and one percent drives both axes: 0 gives min, 1 gives max, 0.5 gives
	/// the midpoint, and 2 lies beyond max.
	/// </summary>
	public Vector2 ValueFromPercent(float percent) {
		return new Vector2(min.x + (max.x - min.x) * percent, min.y + (max.y - min.y) * percent);
	}
	
	public float PercentFromValue(Vector2 value) {
		return CommonFunction.PercentFromValue(this, value);
	}
	
	public Vector2 Random() {
		return CommonFunction.RandomVector(min, max);
	}
}

[System.Serializable]
public class RangeWorldPosition {
	public WorldPosition min;
	public WorldPosition max;
	
	public RangeWorldPosition(WorldPosition min, WorldPosition max) {
		this.min = min;
		this.max = max;
	}
	
	public WorldPosition ValueFromPercent(double percent) {
		return new WorldPosition(min.latitude + (max.latitude - min.latitude) * percent, min.longitude + (max.longitude - min.longitude) * percent);
	}
	
	public double PercentFromValue(WorldPosition value) {
		return CommonFunction.PercentFromValue(this, value);
	}
	
	public override string ToString() {
		return "min: " + min.ToString() + " | max: " + max.ToString();
	}
}

[System.Serializable]
public class RangeVector3 {
	public Vector3 min;
	public Vector3 max;

	public RangeVector3(Vector3 min, Vector3 max) {
		this.min = min;
		this.max = max;
	}

	public RangeFloat X { get {return new RangeFloat(min.x, max.x, false);} }
	public RangeFloat Y { get {return new RangeFloat(min.y, max.y, false);} }
	public RangeFloat Z { get {return new RangeFloat(min.z, max.z, false);} }

	/// <summary>
	/// Drops z; the result is a new object holding copied components.
	/// </summary>
	public RangeVector2 RangeVector2 { get {return new RangeVector2(new Vector2(min.x, min.y), new Vector2(max.x, max.y));} }

	public Vector3 ValueFromPercent(float percent) {
		return new Vector3(min.x + (max.x - min.x) * percent, min.y + (max.y - min.y) * percent, min.z + (max.z - min.z) * percent);
	}

	public float PercentFromValue(Vector3 value) {
		return CommonFunction.PercentFromValue(this, value);
	}

	public Vector3 Random() {
		return CommonFunction.RandomVector(min, max);
	}
}

[System.Serializable]
public class RangeInt {
	public int min;
	public int max;
	public bool invert;
	
	public RangeInt(int min, int max, bool invert = false) {
		this.min = min;
		this.max = max;
		this.invert = invert;
	}
	
	/// <summary>
	/// A call with exactly two arguments picks this overload over the one with an optional
	/// parameter, so invert keeps its default of false.
	/// </summary>
	public RangeInt(int min, int max) {
		this.min = min;
		this.max = max;
	}
	
	/// <summary>
	/// Changes this instance and returns it, so the call can be chained after construction.
	/// </summary>
	public RangeInt SetInvert() {
		invert = true;
		return this;
	}
	
	public RangeInt SetNormal() {
		invert = false;
		return this;
	}
	
	/// <summary>
	/// The cast truncates toward zero: for 0..10 at 0.25 the normal result is 2 (from 2.5) and the
	/// inverted one is 7 (from 7.5).
	/// </summary>
	public int ValueFromPercent(float percent) {
		if(invert) return (int) (min + (max - min) * (1f - percent));
		return (int) (min + (max - min) * percent);
	}
	
	public float PercentFromValue(int value) {
		if(invert) return 1f - CommonFunction.PercentFromValue(this, value);
		return CommonFunction.PercentFromValue(this, value);
	}
	
	public int Random() {
		return UnityEngine.Random.Range(min, max + 1);
	}
	
	/// <summary>
	/// Bounds are inclusive, so a value equal to min is neither under nor outside.
	/// </summary>
	public bool IsUnder(int value) {
		return min > value;
	}
	
	public bool IsOver(int value) {
		return max < value;
	}
	
	public bool IsOutside(int value) {
		return IsUnder(value) || IsOver(value);
	}
	
	public bool IsInside(int value) {
		return value >= min && value <= max;
	}
	
	public bool IsUnder(float value) {
		return min > value;
	}
	
	public bool IsOver(float value) {
		return max < value;
	}
	
	public bool IsOutside(float value) {
		return IsUnder(value) || IsOver(value);
	}
	
	public bool IsInside(float value) {
		return value >= min && value <= max;
	}
	
	/// <summary>
	/// Both ends of the other range must lie within this one; invert plays no part.
	/// </summary>
	public bool IsInside(RangeFloat value) {
		return value.min >= min && value.min <= max &&
			value.max >= min && value.max <= max;
	}
	
	public bool IsInside(RangeInt value) {
		return value.min >= min && value.min <= max &&
			value.max >= min && value.max <= max;
	}
	
	public int RandomExcept(int except) {
		if(min > except || max < except) return UnityEngine.Random.Range(min, max + 1);
		// Reached only when except lies in the range, so here min, max and except are all equal
		// and except itself is returned.
		if(min == max) return min;
		if(min == except) return UnityEngine.Random.Range(min + 1, max + 1);
		if(max == except) return UnityEngine.Random.Range(min, max);
		// For 1..5 excluding 3, a coin flip picks 1–2 or 4–5, giving each side equal odds whatever
		// its size.
		return (UnityEngine.Random.Range(0, 2) == 1) ? UnityEngine.Random.Range(min, except) : UnityEngine.Random.Range(except + 1, max + 1);
	}

	public override string ToString() {
		string asString = "min: " + min + " | max: " + max;
		
		if(invert) asString += " (inverted)";
		
		return asString;
	}
}

[System.Serializable]
public class RangeFloat {
	public float min;
	public float max;
	public bool invert;
	
	public RangeFloat(float min, float max) {
		this.min = min;
		this.max = max;
	}
	
	public RangeFloat(float min, float max, bool invert) {
		this.min = min;
		this.max = max;
		this.invert = invert;
	}
	
	/// <summary>
	/// Not clamped; inverted, percent 0 gives max and 1 gives min.
	/// </summary>
	public float ValueFromPercent(float percent) {
		if(invert) return min + (max - min) * (1f - percent);
		return min + (max - min) * percent;
	}
	
	/// <summary>
	/// Not clamped; an empty range (min equal to max) gives 0, or 1 when inverted.
	/// </summary>
	public float PercentFromValue(float value) {
		float percent = (max == min) ? 0f : (value - min) / (max - min);
		return invert ? 1f - percent : percent;
	}
	
	/// <summary>
	/// clampMin treats a value below min as min and clampMax one above max as max, so for a
	/// normal range the result stays at 0 below min and at 1 above max.
	/// </summary>
	public float PercentFromValue(float value, bool clampMin, bool clampMax) {
		if(clampMin && value < min) value = min;
		if(clampMax && value > max) value = max;
		return PercentFromValue(value);
	}
	
	public float Random() {
		return UnityEngine.Random.Range(min, max);
	}
	
	/// <summary>
	/// Rounds to the nearest multiple of step; a step of 0 leaves the value unrounded.
	/// </summary>
	public float Random(float step) {
		float value = Random();
		if(step == 0f) return value;
		return (float) Math.Round(value / step) * step;
	}
}
