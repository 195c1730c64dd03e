/*
 * Spawns arrow prefabs over the entities named in each ShowEntityHighlightArrowsMessage, in up to
 * three groups, and replaces all previous arrows on every message. Update moves a shared vertical
 * offset that every spawned EntityHighlightArrow reads through YOffset, so all arrows bounce in
 * step.
 */
using System;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

public class EntityHighlightRenderComponent : MonoBehaviour
{
    /// <summary>
    /// With v0 = -90 and a = 180 the offset follows -90t + 90t². It reaches -22.5 at 0.5 s and
    /// returns to 0 at 1 s.
    /// </summary>
    private const float YStartVelocity = -90;
    private const float YStartOffset = 0;
    private const float YAceleration = 180;

    public GameObject ArrowPrefab;
    public GameObject YellowArrowPrefab;
    public GameObject RedArrowPrefab;

    public Camera GameCam;
    public Camera UICam;

    float _yOffset;
    public bool ShowRedArrows = true;
    public bool ShowYellowArrows = true;

    float _yVelocity = YStartVelocity;

    /// <summary>
    /// Kept so OnDestroy can dispose the subscription.
    /// </summary>
    private MessageSubscriptionToken _showToken;

    public EntityHighlightRenderComponent()
    {
    }

    public void Awake()
    {
        _showToken = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowEntityHighlightArrowsMessage>(OnShowMessage);
    }

    private void OnDestroy()
    {
        _showToken.Dispose();
    }

    private void OnShowMessage(ShowEntityHighlightArrowsMessage m)
    {
        // Children are copied to an array first because detaching changes the child list. Destroy
        // only takes effect at the end of the frame, so setting parent to null removes the old
        // arrows from the hierarchy at once.
        foreach (var child in transform.OfType<Transform>().ToArray())
        {
            Destroy(child.gameObject);
            child.parent = null;
        }

        // Good arrows depend only on their prefab, while the yellow and red groups also need their
        // Show flags.
        if (ArrowPrefab != null && m.GoodEntities != null)
        {
            ShowArrow(m.GoodEntities, ArrowPrefab, "hasSpace");
        }
        if (ShowYellowArrows == true)
        {
            if (YellowArrowPrefab != null && m.MedEntities != null)
            {
                ShowArrow(m.MedEntities, YellowArrowPrefab, "hasNoSpace");
            }
        }
        if (ShowRedArrows == true)
        {
            if (RedArrowPrefab != null && m.BadEntities != null)
            {
                ShowArrow(m.BadEntities, RedArrowPrefab, "notPossible");
            }
        }
    }

    private void ShowArrow(IEnumerable<GameEntity> entities, GameObject prefab, string name)
    {
        foreach (var entity in entities)
        {
            // RenderComponent must be set before Entity, whose setter computes the world position;
            // the arrow is parented only after it is set up.
            var arrow = (GameObject)Instantiate(prefab);
            arrow.name = name;

            var arrowPoint = arrow.GetComponent<EntityHighlightArrow>();
            arrowPoint.GameCam = GameCam;
            arrowPoint.UICam = UICam;
            arrowPoint.RenderComponent = this;
            arrowPoint.Entity = entity;
            
            arrow.transform.parent = transform;
        }
    }

    public float YOffset
    {
        get { return _yOffset; }
    }

    public void Update()
    {
        // Adding half the distance before and half after the velocity change moves the offset by
        // the average velocity over the frame.
        _yOffset += _yVelocity * Time.deltaTime / 2;
        _yVelocity += YAceleration*Time.deltaTime;
        _yOffset += _yVelocity * Time.deltaTime / 2;

        // Resets once the offset turns positive. Sign(0) is 0, so the starting value 0 does not
        // trigger a reset.
        if (Math.Sign(_yOffset) == Math.Sign(YAceleration))
        {
            ResetAnimation();
        }
    }

    private void ResetAnimation()
    {
        _yOffset = YStartOffset;
        _yVelocity = YStartVelocity;
    }
}
