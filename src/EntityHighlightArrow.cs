/*
 * Places a screen-space marker over the centre of the cells its entity occupies, raised by the
 * shared bouncing offset of its render component.
 */
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;

public class EntityHighlightArrow : MoveToGameObject
{
    private GameEntity _entity;
    private Vector3 _worldPosition;
    private EntityHighlightRenderComponent _renderComponent;

    public EntityHighlightArrow()
    {
    }

    public void Awake()
    {
        base.Awake();
    }

    public GameEntity Entity
    {
        get { return _entity; }
        set
        {
            _entity = value;
            // The world position is computed only when Entity is assigned, so a later move of the
            // entity does not move the arrow.
            RenewWorldPosition();
        }
    }

    public EntityHighlightRenderComponent RenderComponent
    {
        get { return _renderComponent; }
        set { _renderComponent = value; }
    }

    protected override Vector3 GetWorldPosition()
    {
        return _worldPosition;
    }

    protected override Vector2 GetScreenSpaceOffset()
    {
        // RenderComponent must be set before this runs. With YOffset -10 and ManualOffsetY 0 the
        // offset is (0, -30).
        return new Vector2(0, _renderComponent.YOffset - 20 + ManualOffsetY);
    }

    private void RenewWorldPosition()
    {
        // Averages the cells mapped to (X, 0, -Y); cells (1,2) and (2,2) give (1.5, 0, -2).
        var  cells = _entity.Spatial.OccupiedCells;
        var position = new Vector3();
        foreach (var cellPosition in cells)
            position += new Vector3(cellPosition.X, 0, -cellPosition.Y);

        position /= cells.Count;
        _worldPosition = position;
    }
}
