/*
 * Links a rendered entity root back to its GameEntity and answers ray hit tests for it. The child
 * pins, breeding signs and visitor bubbles are each collected on the first read and then cached.
 * Components added after that first read are therefore not included.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Visitors;
using UnityEngine;
using Component = UnityEngine.Component;

public class GameEntityComponent : MonoBehaviour
{
    private VisitorBubbleComponent[] _bubbles;
    private GameEntityPinComponent[] _childPins;
    private BreedingPinComponent[] _childSigns;

    public GameEntity GameEntity
    {
        get;
        set;
    }

    public VisitorBubbleComponent[] Bubbles
    {
        get
        {
            if (_bubbles == null)
            {
                _bubbles = GetComponentsInChildren<VisitorBubbleComponent>();
            }

            return _bubbles;
        }
    }

    public GameEntityPinComponent[] ChildPins
    {
        get
        {
            if (_childPins == null)
            {
                _childPins = GetComponentsInChildren<GameEntityPinComponent>();
            }

            return _childPins;
        }
    }

    public BreedingPinComponent[] ChildSigns
    {
        get
        {
            if (_childSigns == null)
            {
                _childSigns = GetComponentsInChildren<BreedingPinComponent>();
            }

            return _childSigns;
        }
    }

    /// <summary>
    /// Pins are tested first, from the highest to the lowest base sortingOrder, then breeding
    /// signs, then bubbles. The first hit returns Handled true with Hit false. If none of them is
    /// hit, Hit is true when any VisualElementComponent meets the ray, and Handled is false.
    /// </summary>
    public RaycastResult Intersects(Ray ray)
    {
        foreach (GameEntityPinComponent pin in ChildPins.OrderByDescending(e => e.BaseRenderer.sortingOrder))
        {
            if (pin.HandleRaycast(ray))
            {
                return new RaycastResult(true, false, GameEntity);
            }
        }

        foreach (BreedingPinComponent pin in ChildSigns.OrderByDescending(e => e.SortingOrder))
        {
            if (pin.HandleRaycast(ray))
            {
                return new RaycastResult(true, false, GameEntity);
            }
        }

        foreach (VisitorBubbleComponent bubble in Bubbles)
        {
            if (bubble.HandleRaycast(ray))
            {
                return new RaycastResult(true, false, GameEntity);
            }
        }

        return new RaycastResult(false, GetComponentsInChildren<VisualElementComponent>().Any(each => each.Intersects(ray)), GameEntity);
    }
}

/// <summary>
/// Holds an immutable result: Handled marks a hit on an interactive element, Hit marks a hit on the
/// entity's visuals, and Entity is the entity that was tested.
/// </summary>
public class RaycastResult
{
    private readonly bool _handled;
    private readonly bool _hit;
    private readonly GameEntity _entity;

    public RaycastResult(bool handled, bool hit, GameEntity entity)
    {
        _handled = handled;
        _hit = hit;
        _entity = entity;
    }

    public bool Handled
    {
        get
        {
            return _handled;
        }
    }

    public bool Hit
    {
        get
        {
            return _hit;
        }
    }

    public GameEntity Entity
    {
        get
        {
            return _entity;
        }
    }
}
