/*
 * Converts between RGB colors and hue, saturation, value, with hue in degrees and every other
 * component from 0 to 1.
 */
using UnityEngine;

public class ColorUtil
{

    /// <summary>
    /// Splits the hue circle into 60-degree sectors: i picks the sector and f is the position
    /// inside it. Example: h 90, s 1, v 1 gives fh 1.5, i 1 and f 0.5, so q is 0.5 and the color is
    /// (0.5, 1, 0). Sector 5 and any higher index fall to the default case.
    /// </summary>
    public static Color ColorFromHSV(float h, float s, float v, float a = 1)
    {
        // Zero saturation gives grey, and hue is ignored.
        if (s == 0)
        {
            return new Color(v, v, v, a);
        }

        float fh = h / 60;
        int i = (int)fh ;
        float f = fh - i;
        float p = v * (1f-s);
        float q = v * (1f-s*f);
        float t = v * (1f-s*(1f-f));
        Color c = new Color(0, 0, 0, a);
        switch(i)
        {
            case 0:
                c.r=v;
                c.g=t;
                c.b=p;
                break;
            case 1:
                c.r=q;
                c.g=v;
                c.b=p;
                break;
            case 2:
                c.r=p;
                c.g=v;
                c.b=t;
                break;
            case 3:
                c.r=p;
                c.g=q;
                c.b=v;
                break;
            case 4:
                c.r=t;
                c.g=p;
                c.b=v;
                break;
            default:
                c.r=v;
                c.g=p;
                c.b=q;
                break;
        }
        return c;
    }

    public static void ColorToHSV(Color color, out float h, out float s, out float v)
    {
        float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b);
        float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b);
        float delta = max - min;
        v = max;
        // Black and grey report saturation 0 and hue -1.
        if (!Mathf.Approximately(max, 0))
        {
            s = delta / max;
        }
        else
        {
            s = 0;
            h = -1;
            return;
        }
        if (Mathf.Approximately(min, max))
        {
            v = max;
            s = 0;
            h = -1;
        }
        else
        {
            // The largest channel picks a 120-degree region of the hue circle, and negative
            // results wrap around. Example: magenta (1, 0, 1) gives -1 * 60 = -60, stored as 300.
            if (color.r == max)
                h = (color.g - color.b) / delta;
            else if (color.g == max)
                h = 2 + (color.b - color.r) / delta;
            else
                h = 4 + (color.r - color.g) / delta;
            h *= 60;
            if (h < 0)
                h += 360;
        }
    }

}
