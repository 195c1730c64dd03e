/*
 * Orders entity components by a single transform each: the first child pin, otherwise the first
 * breeding sign, otherwise the component's own transform. A larger x comes first, and equal x is
 * ordered by ascending y. For example, a at x=5 and b at x=3 gives -1, so a sorts before b.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using UnityEngine;

public class GameEntityTransformPositionComparer : IComparer<GameEntityComponent>
{
    public int Compare(GameEntityComponent a, GameEntityComponent b)
    {
        Transform aTransform = null;
        Transform bTransform = null;

        if (a.ChildPins.Length > 0)
        {
            aTransform = a.ChildPins.FirstOrDefault().transform;
        }

        if (aTransform == null && a.ChildSigns.Length > 0)
        {
            aTransform = a.ChildSigns.FirstOrDefault().transform;
        }

        if (aTransform == null)
        {
            aTransform = a.transform;
        }

        if (b.ChildPins.Length > 0)
        {
            bTransform = b.ChildPins.FirstOrDefault().transform;
        }

        if (bTransform == null && b.ChildSigns.Length > 0)
        {
            bTransform = b.ChildSigns.FirstOrDefault().transform;
        }

        if (bTransform == null)
        {
            bTransform = b.transform;
        }

        // This uses an exact float comparison, so x values that differ only slightly still decide
        // the order without falling through to y.
        if (aTransform.position.x != bTransform.position.x)
        {
            return aTransform.position.x > bTransform.position.x ? -1 : 1;
        }

        // Equal positions return 0, so the comparison stays consistent in both directions.
        return aTransform.position.y.CompareTo(bTransform.position.y);
    }
}
