/*
 * Holds a float range in two fields and maps values onto it by clamping, picking at random, taking
 * a fraction within the range, or lerping back.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute {
	public float minLimit = 0.0f;
	public float maxLimit = 0.0f;

	public MinMaxRangeAttribute (float minLimit, float maxLimit) {
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}

[System.Serializable]
public class MinMaxRange {

	public float rangeStart = 0.0f;
	public float rangeEnd = 0.0f;
	
	public MinMaxRange () {}
	
	public float GetRandomValue () {
		return Random.Range (rangeStart, rangeEnd);
	}
	
	public float GetClampedValue (float p_value) {
		return Mathf.Clamp (p_value, rangeStart, rangeEnd);
	}
	
	/// <summary>
	/// This is the inverse of GetLerpValue: for a range of 2 to 6, an input of 4 gives 0.5, and
	/// GetLerpValue(0.5) gives 4. Equal ends make this divide by zero.
	/// </summary>
	public float GetPercentValue (float p_value) {
		return (p_value - rangeStart) / (rangeEnd - rangeStart);
	}
	
	public float GetLerpValue (float p_percent) {
		return p_percent * GetRange () + rangeStart;
	}
	
	public float GetRange () {
		return rangeEnd - rangeStart;
	}
	
}
