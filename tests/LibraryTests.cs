/*
 * Checks the range types with exact worked values: mapping between percent and value, plain and
 * inverted, inclusive bounds, and random draws. It also checks Point and WorldPosition arithmetic
 * and text, and the console line written by UseItem.Use. Random behaviour is judged through Draws,
 * so those tests expect every allowed value to turn up in 400 draws. Tests that change the current
 * culture or Console.Out restore the old value in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LibraryTests : WorldTest
{
    /// <summary>
    /// Calls pick 400 times and returns the distinct results sorted, so a test can compare the
    /// whole set of reachable values with an exact array.
    /// </summary>
    static int[] Draws(Func<int> pick) => Enumerable.Range(0, 400).Select(_ => pick()).Distinct().OrderBy(v => v).ToArray();

    [Fact]
    public void L1_Ranges_map_percent_to_value_and_back()
    {
        // In 0..10 a quarter is 2.5, which comes back as the int 2. After SetInvert the percent
        // counts from the top, so 0.25 gives 10 - 2.5 = 7.5, returned as 7, and value 2 maps to 1
        // - 0.2 = 0.8.
        RangeInt ints = new RangeInt(0, 10);
        Assert.Equal(2, ints.ValueFromPercent(0.25f));
        Assert.Equal(0.5f, ints.PercentFromValue(5));
        ints.SetInvert();
        Assert.Equal(7, ints.ValueFromPercent(0.25f));
        Assert.Equal(0.8f, ints.PercentFromValue(2), 5);

        // Across 5..100, half is 5 + 95 * 0.5 = 52.5. Unclamped, 195 maps to (195 - 5) / 95 = 2.
        // With both flags true the result is held at 0 below the range and 1 above it. The third
        // constructor argument inverts the range, so 0.1 gives 90.
        RangeFloat floats = new RangeFloat(5f, 100f);
        Assert.Equal(52.5f, floats.ValueFromPercent(0.5f));
        Assert.Equal(0.5f, floats.PercentFromValue(52.5f));
        Assert.Equal(2f, floats.PercentFromValue(195f));
        Assert.Equal(0f, floats.PercentFromValue(0f, true, true));
        Assert.Equal(1f, floats.PercentFromValue(200f, true, true));
        Assert.Equal(90f, new RangeFloat(0f, 100f, true).ValueFromPercent(0.1f), 4);
        Assert.Equal(0.1f, new RangeFloat(0f, 100f, true).PercentFromValue(90f), 5);

        // Inverted 10..20: a quarter from the top is 20 - 2.5 = 17.5, and the reverse mapping
        // gives back 0.25.
        RangeDouble doubles = new RangeDouble(10, 20) { invert = true };
        Assert.Equal(17.5, doubles.ValueFromPercent(0.25f));
        Assert.Equal(0.25f, doubles.PercentFromValue(17.5));

        // Vector ranges interpolate per axis, and (3,6) past max gives 1.5, so the result is not
        // clamped. For the Vector3 case each axis of (1.5,2,3) is a quarter of its span (0.5/2,
        // 1/4, 2/8).
        RangeVector2 vector2 = new RangeVector2(new Vector2(0, 0), new Vector2(2, 4));
        Assert.Equal(new Vector2(1, 2), vector2.ValueFromPercent(0.5f));
        Assert.Equal(0.5f, vector2.PercentFromValue(new Vector2(1, 2)));
        Assert.Equal(1.5f, vector2.PercentFromValue(new Vector2(3, 6)));
        RangeVector3 vector3 = new RangeVector3(new Vector3(1, 1, 1), new Vector3(3, 5, 9));
        Assert.Equal(new Vector3(2, 3, 5), vector3.ValueFromPercent(0.5f));
        Assert.Equal(0.25f, vector3.PercentFromValue(new Vector3(1.5f, 2, 3)));

        // For (25,50) both axes give 0.75: 15/20 and 30/40.
        RangeWorldPosition world = new RangeWorldPosition(new WorldPosition(10, 20), new WorldPosition(30, 60));
        WorldPosition middle = world.ValueFromPercent(0.5);
        Assert.Equal((20.0, 40.0), (middle.latitude, middle.longitude));
        Assert.Equal(0.75, world.PercentFromValue(new WorldPosition(25, 50)));
    }

    [Fact]
    public void L1_Ranges_classify_values_with_inclusive_bounds()
    {
        // Both bounds count as inside. A range is inside only if both of its ends are, so -1..5
        // and 5..11 fail.
        RangeInt ints = new RangeInt(0, 10);
        Assert.True(ints.IsUnder(-1) && ints.IsOver(11) && ints.IsOutside(10.5f) && ints.IsInside(10) && ints.IsInside(0f));
        Assert.False(ints.IsUnder(0) || ints.IsOver(10f) || ints.IsOutside(0));
        Assert.True(ints.IsInside(new RangeInt(0, 10)) && ints.IsInside(new RangeFloat(2.5f, 9f)));
        Assert.False(ints.IsInside(new RangeFloat(-1f, 5f)) || ints.IsInside(new RangeInt(5, 11)));
        RangeDouble doubles = new RangeDouble(10, 20);
        Assert.True(doubles.IsUnder(9.9) && doubles.IsOver(20.1) && doubles.IsOutside(9.9) && doubles.IsInside(20));
        Assert.False(doubles.IsUnder(10) || doubles.IsOver(20) || doubles.IsOutside(15) || doubles.IsInside(20.1));
    }

    [Fact]
    public void L1_Range_randoms_stay_in_bounds_and_round_to_step()
    {
        Assert.Equal(new[] { 2, 3, 4, 5 }, Draws(() => new RangeInt(2, 5).Random()));
        RangeFloat pitch = new RangeFloat(0.75f, 1.25f);
        for (int i = 0; i < 200; i++)
        {
            // Random(0.1f) rounds to a multiple of 0.1, which can move an edge draw half a step
            // out of bounds. That is why the check uses the wider 0.7..1.3 and requires value * 10
            // to be whole to three places. The zero-width x axis of the Vector3 range yields
            // exactly 0.
            float value = pitch.Random(0), stepped = pitch.Random(0.1f);
            Assert.InRange(value, 0.75f, 1.25f);
            Assert.InRange(stepped, 0.7f, 1.3f);
            Assert.Equal(Math.Round(stepped * 10), stepped * 10, 3);
            Vector2 v2 = new RangeVector2(new Vector2(-1, 2), new Vector2(1, 3)).Random();
            Assert.True(v2.x >= -1 && v2.x <= 1 && v2.y >= 2 && v2.y <= 3);
            Vector3 v3 = new RangeVector3(new Vector3(0, 0, 5), new Vector3(0, 1, 6)).Random();
            Assert.True(v3.x == 0 && v3.y >= 0 && v3.y <= 1 && v3.z >= 5 && v3.z <= 6);
        }
    }

    [Fact]
    public void L1_RangeInt_RandomExcept_skips_the_value_on_every_branch()
    {
        // The excluded value is tried in the middle, at each end, and outside the range, where
        // nothing is removed.
        RangeInt range = new RangeInt(1, 5);
        Assert.Equal(new[] { 1, 2, 4, 5 }, Draws(() => range.RandomExcept(3)));
        Assert.Equal(new[] { 2, 3, 4, 5 }, Draws(() => range.RandomExcept(1)));
        Assert.Equal(new[] { 1, 2, 3, 4 }, Draws(() => range.RandomExcept(5)));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Draws(() => range.RandomExcept(9)));
    }

    [Fact]
    public void L2_Point_arithmetic_and_WorldPosition_text()
    {
        Point a = new Point(5, 7), b = new Point(2, 3);
        Assert.Equal("[3,4]", (a - b).ToString());
        Assert.Equal("[7,10]", (a + b).ToString());
        // Mixed Point and Vector2 operators work per component in the written order: (1.5 - 5, 2 -
        // 7) = (-3.5, -5).
        Assert.Equal(new Vector2(-3.5f, -5f), new Vector2(1.5f, 2f) - a);
        Assert.Equal(new Vector2(3.5f, 5f), a - new Vector2(1.5f, 2f));
        Assert.Equal(new Vector2(6.5f, 9f), a + new Vector2(1.5f, 2f));
        // The invariant culture makes the decimal separator a dot, so the expected strings match
        // whatever the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            Assert.Equal("[1.5,-2.25]", new WorldPosition(1.5, -2.25).ToString());
            Assert.Equal("min: [0,0] | max: [10,20]", new RangeWorldPosition(WorldPosition.zero, new WorldPosition(10, 20)).ToString());
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void L3_UseItem_Use_logs_the_item()
    {
        // Output goes to a StringWriter. Trim drops the trailing line break.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { UseItem.Use("Potion"); }
        finally { Console.SetOut(console); }
        Assert.Equal("Custom item usage executing for item: Potion", output.ToString().Trim());
    }
}
