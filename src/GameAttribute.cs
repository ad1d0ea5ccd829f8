/*
 * Serializable value holders and range helpers: an integer pair, a latitude/longitude pair that
 * prints as "[lat,lon]", editor attribute markers, and a double range that classifies values and
 * maps values to and from a 0–1 fraction. Range<T> only stores its bounds.
 */
using System;
using UnityEngine;

[Serializable]
public class SizeInt
{
    public int x;
    public int y;

    public SizeInt(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

[Serializable]
public class WorldPosition
{
    public double latitude;
    public double longitude;

    public WorldPosition(double latitude, double longitude)
    {
        this.latitude = latitude;
        this.longitude = longitude;
    }

    public override string ToString()
    {
        return "[" + latitude + "," + longitude + "]";
    }

    public static WorldPosition zero = new WorldPosition(0, 0);
}

public class ReadOnlyAttribute : PropertyAttribute
{}

public class ShowOnlyAttribute : PropertyAttribute
{}

[Serializable]
public class RangeDouble
{
    public double min;
    public double max;
    public bool invert; //反向

    public RangeDouble(double min, double max)
    {
        this.min = min;
        this.max = max;
    }

    public bool IsUnder(double value)
    {
        // IsUnder and IsOver are strict, so a value equal to a bound is neither, matching
        // IsInside's inclusive check.
        return min > value;
    }

    public bool IsOver(double value)
    {
        return max < value;
    }

    public bool IsOutside(double value)
    {
        return IsUnder(value) || IsOver(value);
    }

    public bool IsInside(double value)
    {
        return value >= min && value <= max;
    }

    public double ValueFromPercent(float percent)
    {
        if (invert)
        {
            // Inverted, percent 0 gives max and 1 gives min; min 10, max 20, percent 0.25 gives
            // 17.5. Percent is not clamped.
            return min + ((max - min) * (1 - percent));
        }
        else
        {
            return min + ((max - min) * percent);
        }
    }

    public float PercentFromValue(double value)
    {
        if (invert)
        {
            // Subtracting from 1 mirrors the flip in ValueFromPercent.
            return 1 - CommonFunction.PercentFromValue(this, value);
        }
        else
        {
            return CommonFunction.PercentFromValue(this, value);
        }
    }

    public static RangeDouble Zero = new RangeDouble(0, 0);
    /// <summary>
    /// IsInside is true for every finite value.
    /// </summary>
    public static RangeDouble MinMax = new RangeDouble(double.MinValue, double.MaxValue);
}

[Serializable]
public class Range<T>
{
    public T min;
    public T max;

    public Range(T min, T max)
    {
        this.min = min;
        this.max = max;
    }
}
