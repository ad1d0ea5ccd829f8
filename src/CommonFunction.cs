/*
 * Shared helpers of the scripts: colours, vector and rect shortcuts, random picks, range
 * percentages, delayed and repeated actions for coroutines, render-texture reading and mesh
 * combining.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CommonFunction
{
    public static Color RandomColor()
    {
        return new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
    }

    /// <summary>
    /// A random hue at full saturation and brightness: one channel is 1, one is 0.
    /// </summary>
    public static Color RandomStrongColor()
    {
        float hue = UnityEngine.Random.Range(0f, 6f);
        return new Color(StrongChannel(hue, 5f), StrongChannel(hue, 3f), StrongChannel(hue, 1f), 1f);
    }

    private static float StrongChannel(float hue, float offset)
    {
        float k = (offset + hue) % 6f;
        return 1f - Math.Max(0f, Math.Min(Math.Min(k, 4f - k), 1f));
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    public static Color ComplementaryColor(this Color color)
    {
        return new Color(1f - color.r, 1f - color.g, 1f - color.b, color.a);
    }

    /// <summary>
    /// Index 0 is colors[0]; every steps indices the next colour is reached, and after the last
    /// colour the blend runs back to the first.
    /// </summary>
    public static Color GetColorByInterpolation(Color[] colors, int steps, int index)
    {
        Color from = colors[(index / steps) % colors.Length];
        Color to = colors[(index / steps + 1) % colors.Length];
        float t = (float)(index % steps) / steps;
        return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }

    public static Vector3 FillVector3(this float value)
    {
        return new Vector3(value, value, value);
    }

    public static Vector2 FillVector2(this float value)
    {
        return new Vector2(value, value);
    }

    public static Vector2 SetX(this Vector2 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static Vector2 SetY(this Vector2 vector, float y)
    {
        vector.y = y;
        return vector;
    }

    /// <summary>
    /// BrickManager calls SetX on a Transform's localScale, a Vector3; y and z are kept.
    /// </summary>
    public static Vector3 SetX(this Vector3 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static Rect SetPosition(this Rect rect, Vector2 position)
    {
        rect.position = position;
        return rect;
    }

    public static Rect SetSize(this Rect rect, Vector2 size)
    {
        rect.size = size;
        return rect;
    }

    public static Vector2 RandomVector(Vector2 min, Vector2 max)
    {
        return new Vector2(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y));
    }

    public static Vector3 RandomVector(Vector3 min, Vector3 max)
    {
        return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
    }

    /// <summary>
    /// A unit vector whose disallowed components are 0; zero when no axis is allowed.
    /// </summary>
    public static Vector3 RandomAxis(bool x, bool y, bool z)
    {
        Vector3 axis = new Vector3(x ? UnityEngine.Random.Range(-1f, 1f) : 0f, y ? UnityEngine.Random.Range(-1f, 1f) : 0f, z ? UnityEngine.Random.Range(-1f, 1f) : 0f);
        float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
        return length > 0f ? new Vector3(axis.x / length, axis.y / length, axis.z / length) : axis;
    }

    /// <summary>
    /// Turns the rotation locally by an independent random angle from range about x, y and z, each
    /// scaled by that component of axis.
    /// </summary>
    public static Quaternion RandomRotation(this Quaternion rotation, Vector3 axis, RangeFloat range)
    {
        return rotation * Quaternion.Euler(new Vector3(range.Random() * axis.x, range.Random() * axis.y, range.Random() * axis.z));
    }

    /// <summary>
    /// size scaled up or down, keeping its aspect, until it touches box's width or height.
    /// </summary>
    public static Vector2 GetMaxScaledInnerBoxSize(Vector2 size, Vector2 box)
    {
        float scale = Math.Min(box.x / size.x, box.y / size.y);
        return new Vector2(size.x * scale, size.y * scale);
    }

    public static Vector2 GetPositionSnappedOnRectangleBorders(RectangleSides side, Vector2 position)
    {
        switch (side)
        {
            case RectangleSides.TOP: position.y = Screen.height; break;
            case RectangleSides.RIGHT: position.x = Screen.width; break;
            case RectangleSides.BOTTOM: position.y = 0f; break;
            case RectangleSides.LEFT: position.x = 0f; break;
        }
        return position;
    }

    /// <summary>
    /// Truncates the value as written toward zero: 1.2399f cut after 2 digits is 1.23, -1.239f is
    /// -1.23, 0.53f stays 0.53.
    /// </summary>
    public static float CutAfter(this float value, int digits)
    {
        decimal factor = (decimal)Math.Pow(10, digits);
        return (float)(Math.Truncate((decimal)value * factor) / factor);
    }

    public static int ToInt(this bool value)
    {
        return value ? 1 : 0;
    }

    public static bool ToBool(this int value)
    {
        return value != 0;
    }

    /// <summary>
    /// The PercentFromValue overloads give 0 at min and 1 at max, unclamped, and 0 for an empty
    /// range. Vectors and positions are projected onto the line from min to max.
    /// </summary>
    public static float PercentFromValue(RangeInt range, int value)
    {
        return (float)Ratio((double)value - range.min, (double)range.max - range.min);
    }

    public static float PercentFromValue(RangeDouble range, double value)
    {
        return (float)Ratio(value - range.min, range.max - range.min);
    }

    public static float PercentFromValue(RangeVector2 range, Vector2 value)
    {
        float dx = range.max.x - range.min.x, dy = range.max.y - range.min.y;
        return (float)Ratio((value.x - range.min.x) * dx + (value.y - range.min.y) * dy, dx * dx + dy * dy);
    }

    public static float PercentFromValue(RangeVector3 range, Vector3 value)
    {
        float dx = range.max.x - range.min.x, dy = range.max.y - range.min.y, dz = range.max.z - range.min.z;
        return (float)Ratio((value.x - range.min.x) * dx + (value.y - range.min.y) * dy + (value.z - range.min.z) * dz, dx * dx + dy * dy + dz * dz);
    }

    public static double PercentFromValue(RangeWorldPosition range, WorldPosition value)
    {
        double dLat = range.max.latitude - range.min.latitude, dLon = range.max.longitude - range.min.longitude;
        return Ratio((value.latitude - range.min.latitude) * dLat + (value.longitude - range.min.longitude) * dLon, dLat * dLat + dLon * dLon);
    }

    private static double Ratio(double part, double whole)
    {
        return whole == 0 ? 0 : part / whole;
    }

    public static T Random<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Runs action once after delay: game time (scaled by Time.timeScale) when scaledTime is true,
    /// real time otherwise.
    /// </summary>
    public static IEnumerator Execute(Action action, float delay, bool scaledTime)
    {
        if (scaledTime) yield return new WaitForSeconds(delay);
        else yield return new WaitForSecondsRealtime(delay);
        action();
    }

    /// <summary>
    /// Runs action at once and then every interval, until the coroutine is stopped.
    /// </summary>
    public static IEnumerator ExecuteLoop(Action action, float interval)
    {
        while (true)
        {
            action();
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Runs action count times, the first at once and each next one interval later.
    /// </summary>
    public static IEnumerator ExecuteLoop(Action action, int count, float interval)
    {
        for (int i = 0; i < count; i++)
        {
            if (i > 0) yield return new WaitForSeconds(interval);
            action();
        }
    }

    public static T GetComponentInParents<T>(this Transform transform) where T : Component
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            T component = current.GetComponent<T>();
            if (component != null) return component;
        }
        return null;
    }

    /// <summary>
    /// Renders camera into renderTexture and reads the pixels from `from` up to `to` into a new
    /// texture; the camera's target and the active render texture are restored afterwards.
    /// </summary>
    public static Texture2D ToTexture2D(this RenderTexture renderTexture, Camera camera, Point from, Point to)
    {
        int width = to.x - from.x;
        int height = to.y - from.y;
        RenderTexture previousTarget = camera.targetTexture;
        camera.targetTexture = renderTexture;
        camera.Render();
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(width, height);
        texture.ReadPixels(new Rect(from.x, from.y, width, height), 0, 0);
        texture.Apply();
        RenderTexture.active = previous;
        camera.targetTexture = previousTarget;
        return texture;
    }

    /// <summary>
    /// Puts the shared meshes of meshFilters, joined into one new mesh, into target; target's own
    /// filter and filters without a mesh are skipped. The flags are passed to Mesh.CombineMeshes;
    /// no transforms are given, so useMatrices has none to apply (the caller passes false).
    /// </summary>
    public static void CombineSingleMaterialMeshes(MeshFilter target, MeshFilter[] meshFilters, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
    {
        List<CombineInstance> combine = new List<CombineInstance>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            if (meshFilter == null || meshFilter == target || meshFilter.sharedMesh == null) continue;
            CombineInstance instance = new CombineInstance();
            instance.mesh = meshFilter.sharedMesh;
            combine.Add(instance);
        }
        Mesh mesh = new Mesh();
        mesh.CombineMeshes(combine.ToArray(), mergeSubMeshes, useMatrices, hasLightmapData);
        target.mesh = mesh;
    }
}
