// Stand-in for the iTween tweening library: no animation; each call sets the end values at once and then fires "oncomplete".
using System.Collections;
using UnityEngine;

public class iTween
{
    /// <summary>
    /// Builds the argument table from name/value pairs.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            h[args[i]] = args[i + 1];
        return h;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        target.transform.localScale = (Vector3)args["scale"];
        Complete(target, args);
    }

    /// <summary>
    /// Tweens from "scale" back to the current scale, so the end value is the scale it has now.
    /// </summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Complete(target, args);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        target.transform.Translate((Vector3)args["amount"]);
        Complete(target, args);
    }

    /// <summary>
    /// Moves to the last point of "path".
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var path = (Vector3[])args["path"];
        target.transform.position = path[path.Length - 1];
        Complete(target, args);
    }

    /// <summary>
    /// A shake ends where it started, so nothing changes.
    /// </summary>
    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
    }

    private static void Complete(GameObject target, Hashtable args)
    {
        var method = args["oncomplete"] as string;
        if (method != null)
            target.SendMessage(method);
    }
}
