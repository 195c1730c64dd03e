/*
 * Carries three entity groups (good, medium and bad) for EntityHighlightRenderComponent to mark
 * with arrows. The sender-only constructor gives three empty arrays, so a handler removes its
 * existing arrows and shows none.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

public class ShowEntityHighlightArrowsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<GameEntity> _goodEntities;
    private readonly IEnumerable<GameEntity> _medEntities;
    private readonly IEnumerable<GameEntity> _badEntities;

    /// <summary>
    /// The sequences are stored as given, without copying, so a lazy one is enumerated when the
    /// handler reads it. A null group is skipped by EntityHighlightRenderComponent.
    /// </summary>
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> goodEntities, IEnumerable<GameEntity> medEntities, IEnumerable<GameEntity> badEntities)
    {
        _sender = sender;
        _goodEntities = goodEntities;
        _medEntities = medEntities;
        _badEntities = badEntities;
    }

    public ShowEntityHighlightArrowsMessage(object sender)
    {
        _sender = sender;
        _goodEntities = new GameEntity[0];
        _medEntities = new GameEntity[0];
        _badEntities = new GameEntity[0];
    }

    public object Sender { get { return _sender; } }
    public IEnumerable<GameEntity> GoodEntities { get { return _goodEntities; } }
    public IEnumerable<GameEntity> MedEntities { get { return _medEntities; } }
    public IEnumerable<GameEntity> BadEntities { get { return _badEntities; } }
}
