using System.Collections.Generic;
using LSCSharpCore;
using EoCPluginCSharp;
using LSFrameworkPlugin;

namespace MoonGlasses.Utils;

/// <summary>
/// Utility methods attached to some type of trigger.
/// </summary>
public static class TriggerUtils
{
    /// <summary>
    /// Gets the bounding box of a trigger.
    /// </summary>
    /// <param name="trigger"> The trigger to gather the bounding box of. </param>
    /// <returns> The bounding box of the trigger. </returns>
    /// <exception cref="System.ArgumentOutOfRangeException"> The trigger type was not recognized. </exception>
    public static Bound GetTriggerBoundingBox(ITriggerPhysics trigger)
    {
        // None gives an empty Bound, and an unrecognized type throws.
        switch (trigger.PhysicsType.Value)
        {
            case ETriggerPhysicsType.None:
                return new Bound();
            case ETriggerPhysicsType.Sphere:
                return SphereBounds(trigger.Position, trigger.Radius);
            case ETriggerPhysicsType.Box:
                return BoxBounds(trigger.Position, trigger.Extents);
            case ETriggerPhysicsType.Polygon:
                return PolygonBounds(trigger.Position, trigger.Points, trigger.TriggerHeight);
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private static Bound SphereBounds(Vector3 center, float radius)
    {
        // The box is the cube enclosing the sphere: radius 2 at the origin gives (-2,-2,-2) to
        // (2,2,2).
        Vector3 half = new Vector3(radius);
        return new Bound(center - half, center + half);
    }

    private static Bound BoxBounds(Vector3 center, Vector3 extents)
    {
        // Extents are half sizes on each axis.
        return new Bound(center - extents, center + extents);
    }

    /// <summary>
    /// Points are offsets from center in the X-Z plane (Vector2.Y is Z), and the box rises from
    /// center.Y by height. Points (-1,2) and (3,-4) at center (10,0,10) with height 5 give (9,0,6)
    /// to (13,5,12).
    /// </summary>
    private static Bound PolygonBounds(Vector3 center, List<Vector2> points, float height)
    {
        if (points.Count == 0)
        {
            // With no points the result is the same empty Bound as None.
            return new Bound();
        }

        float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;

        foreach (Vector2 point in points)
        {
            if (point.X < minX)
            {
                minX = point.X;
            }

            if (point.X > maxX)
            {
                maxX = point.X;
            }

            if (point.Y < minZ)
            {
                minZ = point.Y;
            }

            if (point.Y > maxZ)
            {
                maxZ = point.Y;
            }
        }

        return new Bound(new Vector3(center.X + minX, center.Y, center.Z + minZ),
                         new Vector3(center.X + maxX, center.Y + height, center.Z + maxZ));
    }
}
