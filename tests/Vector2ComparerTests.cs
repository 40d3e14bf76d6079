/*
 * Checks that Vector2Comparer sorts points by x ascending, with y ascending to break ties.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

public class Vector2ComparerTests
{
    [Fact]
    public void SortsByXThenByY()
    {
        var points = new List<Vector2> { new Vector2(2, 0), new Vector2(1, 5), new Vector2(1, -3) };
        points.Sort(new Vector2Comparer());
        Assert.Equal(new[] { 1f, 1f, 2f }, points.ConvertAll(p => p.x));
        // Both points at x = 1 are ordered by y, so -3 comes before 5.
        Assert.Equal(new[] { -3f, 5f, 0f }, points.ConvertAll(p => p.y));
    }
}
