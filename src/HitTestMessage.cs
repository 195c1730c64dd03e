/*
 * Carries a pick request over the message bus: the sender supplies a screen ray, subscribers that
 * find their entity on the ray add it to the set, and setting Handled tells the publisher to skip
 * its own click handling.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using UnityEngine;

public class HitTestMessage : IMessage
{
  private readonly Ray _ray;
  /// <summary>
  /// A set, so an entity added by several handlers appears only once.
  /// </summary>
  private readonly HashSet<GameEntity> _entities;
  private readonly object _sender;
  private bool _handled;

  public HitTestMessage(object sender, Ray ray){
    _ray = ray;
    _sender = sender;
    _entities = new HashSet<GameEntity>();
  }

  public Ray Ray
  {
    get
    {
      return _ray;
    }
  }

  public void ConditionallyAddEntity(GameEntity entity){
    if(_entities.Contains(entity)) return;

    _entities.Add(entity);
  }

  public IEnumerable<GameEntity> Entities
  {
    get
    {
      return _entities;
    }
  }

  public object Sender
  {
    get
    {
      return _sender;
    }
  }

  public bool Handled
  {
    get
    {
      return _handled;
    }
    set
    {
      _handled = value;
    }
  }
}
