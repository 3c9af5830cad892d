using UnityEngine;

/// <summary>
/// Holds sine and cosine lookup tables for each whole degree from 0 to 359. genData must run before
/// getSin or getCos, or the arrays are null.
/// </summary>
public static class Trigonometric
{
    public static float[] sin;
    public static float[] cosin;

    public static void genData()
    {
        sin = new float[360];
        cosin = new float[360];
        for (int x = 0; x < 360; x++)
        {
            sin[x] = Mathf.Sin(x * Mathf.PI / 180);
            cosin[x] = Mathf.Cos(x * Mathf.PI / 180);
        }
    }

    public static float getSin(float ang)
    {
        // C# % keeps the sign, so negative angles are shifted into 0–360. For example, -30.5
        // becomes 329.5 and rounds up to 330.
        ang = ang % 360;
        if (ang < 0)
        {
            ang = 360 + ang;
        }
        // The angle rounds up to a whole degree, not to the nearest one. 359.2 becomes 360, which
        // the next check wraps to index 0.
        ang = Mathf.CeilToInt(ang);
        if (ang == 360)
        {
            ang = 0;
        }
        return sin[Mathf.CeilToInt(ang)];
    }

    public static float getCos(float ang)
    {
        ang = ang % 360;
        if (ang < 0)
        {
            ang = 360 + ang;
        }
        ang = Mathf.CeilToInt(ang);
        if (ang == 360)
        {
            ang = 0;
        }
        return cosin[Mathf.CeilToInt(ang)];
    }

}
