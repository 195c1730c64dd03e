/*
 * Shows one pin icon at a time over a game entity. The pins come from the entity's pin-provider
 * modules and from show and hide messages on the message bus. Pending pins form a queue of
 * (provider, pin type) pairs held in two parallel lists, and index 0 is the pin on screen. Static
 * message handlers route each message to the component registered for the provider's entity.
 * Update redraws the head on a jittered timer under a per-frame budget shared by all instances,
 * and HandleRaycast consumes the head pin when it is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

using UnityEngine;

[RequireComponent( typeof( SpriteRenderer ) )]
public class GameEntityPinComponent : MonoBehaviour
{
    private const int MaxUpdateCount = 10;
    private const float UpdatePause = 2f;

    /// <summary>
    /// Fraction by which the gizmo box and the raycast bounds grow; at 0 both match the sprite
    /// size.
    /// </summary>
    private const float BoundingBoxScale = 0F; 

    private SpriteRenderer _spriteRenderer;
    public Sprite[] Sprites;
    public SpriteRenderer BaseRenderer;
    private Sprite _baseSprite;

    private GalsaNia.Core.Game.Entities.GameEntity _entity;

    /// <summary>
    /// Static, so the first instance to start subscribes once for all instances; the handlers then
    /// dispatch by entity through _registeredComponents.
    /// </summary>
    private static MessageSubscriptionToken[] _subscriptions;

    private static readonly Quaternion Rotation = Quaternion.Euler( 30, -45, 0 );

    /// <summary>
    /// Parallel to _displayedPinTypes: index i in both lists describes one pin, and both must
    /// always be added to and removed from together.
    /// </summary>
    private readonly List<IPinProvider> _displayedPinProviders = new List<IPinProvider>();
    private readonly List<string> _displayedPinTypes = new List<string>();

    /// <summary>
    /// Frame number and the count of sprite changes made in it, shared by every instance so that at
    /// most MaxUpdateCount changes happen per frame.
    /// </summary>
    private static int _updateFrame;
    private static int _updateCount;
    /// <summary>
    /// Per-instance time of the last accepted check; starting at 0, the first check happens once
    /// Time.time reaches UpdatePause.
    /// </summary>
    private float _updateTime;
    private static System.Random _random = new System.Random();

    public void Start()
    {
        if ( _subscriptions == null )
        {
            _subscriptions = new[]
            {
                ServiceLocator.Instance.GetService<IMessageBus>()
                              .Subscribe<ShowPinMessage>( (Action<ShowPinMessage>)OnShowPin ),
                ServiceLocator.Instance.GetService<IMessageBus>()
                              .Subscribe<HidePinMessage>( (Action<HidePinMessage>)OnHidePin )
            };
        }
        // Both renderers are blanked here; nothing is drawn until the first check in Update.
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        _spriteRenderer.sprite = null;
        _baseSprite = BaseRenderer.sprite;
        BaseRenderer.sprite = null;

        // The GameEntityComponent must sit on the grandparent of this object.
        _entity = transform.parent.parent.GetComponent<GameEntityComponent>().GameEntity;

        foreach ( var pinProvider in _entity.GetModules<IPinProvider>() )
            Register( pinProvider );

        // Dictionary.Add throws if another component is already registered for the same entity.
        _registeredComponents.Add( _entity, this );
    }
    private static readonly Dictionary<GalsaNia.Core.Game.Entities.GameEntity, GameEntityPinComponent> _registeredComponents =
        new Dictionary<GalsaNia.Core.Game.Entities.GameEntity, GameEntityPinComponent>();

    private static void OnHidePin(HidePinMessage obj)
    {
        GameEntityPinComponent pinComponent;
        if ( obj.PinProvider.Entity == null || !_registeredComponents.TryGetValue( obj.PinProvider.Entity, out pinComponent ) )
            return;

        pinComponent.OnHidePinThis( obj );
    }

    /// <summary>
    /// Removes only the first matching pair. If that pin's sprite is on screen, it is cleared so
    /// that UpdateUnchecked shows the next head at once.
    /// </summary>
    private void OnHidePinThis( HidePinMessage obj )
    {
        for ( var i = 0; i < _displayedPinProviders.Count; i++ )
        {
            if ( _displayedPinProviders[i] != obj.PinProvider || _displayedPinTypes[i] != obj.PinType ) continue;

            _displayedPinProviders.RemoveAt( i );
            _displayedPinTypes.RemoveAt( i );
            
            if ( _spriteRenderer.sprite != null && _spriteRenderer.sprite.name == obj.PinType )
            {
                _spriteRenderer.sprite = null;
                if ( _displayedPinProviders.Count <= 0 )
                    BaseRenderer.sprite = null;
            }

            UpdateUnchecked();
            return;
        }
    }

    /// <summary>
    /// Adds one queue entry per visible pin type of the provider.
    /// </summary>
    private void Register( IPinProvider pinProvider )
    {
        foreach ( var pinType in pinProvider.VisiblePins )
        {
            _displayedPinProviders.Add( pinProvider );
            _displayedPinTypes.Add( pinType );
        }
    }

    private static void OnShowPin( ShowPinMessage obj )
    {
        GameEntityPinComponent pinComponent;
        if ( obj.PinProvider.Entity == null || !_registeredComponents.TryGetValue( obj.PinProvider.Entity, out pinComponent ) )
            return;

        pinComponent.OnShowPinThis( obj );
    }

    /// <summary>
    /// Duplicate pairs are ignored; the lambda's index n lines up with _displayedPinTypes because
    /// the lists are parallel. The new pin is drawn only on a later check.
    /// </summary>
    private void OnShowPinThis( ShowPinMessage obj )
    {
        if ( _displayedPinProviders.Where( ( each, n ) => each == obj.PinProvider && _displayedPinTypes[n] == obj.PinType ).Any() )
            return;

        _displayedPinProviders.Add( obj.PinProvider );
        _displayedPinTypes.Add( obj.PinType );
    }

    public void Update()
    {
        // Only check for pins every UpdatePause seconds + a bit of random stuff
        if ( Time.time < UpdatePause + _updateTime )
            return;

        // Adds up to 0.4 s of jitter to spread the instances out. For example, at time 5 with a
        // draw of 0.5, _updateTime is 5.2 and the next check runs at 7.2. The timer advances even
        // when the frame budget then blocks this call.
        _updateTime = Time.time + (float)_random.NextDouble() * 0.2f * UpdatePause;

        var currentFrame = Time.frameCount;

        // Do not update if 10 or more updates occurred this frame
        if( _updateFrame == currentFrame && _updateCount >= MaxUpdateCount )
            return;

        if ( _updateFrame != currentFrame )
        {
            _updateFrame = currentFrame;
            _updateCount = 0;
        }

        UpdateUnchecked();
    }

    /// <summary>
    /// Shows the head pin if it isn't already shown, and keeps BaseRenderer visible exactly when an
    /// icon is visible.
    /// </summary>
    private void UpdateUnchecked()
    {
        // Clear sprite with stale data
        if ( _spriteRenderer.sprite != null || BaseRenderer.sprite != null )
            if ( _displayedPinProviders.Count == 0 )
            {
                _spriteRenderer.sprite = null;
                BaseRenderer.sprite = null;
            }

        if ( _displayedPinProviders.Count > 0 )
        {
            // Redraws only when the head's sprite differs from the current one, so only real
            // changes count against the per-frame budget.
            if ( _spriteRenderer.sprite == null ||
                 _spriteRenderer.sprite != ( Sprites.FirstOrDefault( each => each.name == _displayedPinTypes[0] ) ) )
            {
                BaseRenderer.sprite = null;
                var pinProvider = _displayedPinProviders[0];

                RepositionPins( pinProvider );

                _spriteRenderer.sprite = Sprites.FirstOrDefault( each => each.name == _displayedPinTypes[0] );
                // If no sprite in Sprites has the pin type's name, the sprite stays null, so each
                // later call logs again and counts again.
                if ( _spriteRenderer.sprite == null )
                    Logger.Log( "[Pin] Pin icon not found! - " + _displayedPinTypes[0], LogLevel.Warning );
                else
                    BaseRenderer.sprite = _baseSprite;

                _updateCount++;
            }
        }

        // Keep the base sprite in sync with the pin icon
        if ( _spriteRenderer.sprite != null && BaseRenderer != null && BaseRenderer.sprite != _baseSprite )
            BaseRenderer.sprite = _baseSprite;
        else if ( _spriteRenderer.sprite == null && BaseRenderer != null && BaseRenderer.sprite != null )
            BaseRenderer.sprite = null;
    }

    /// <summary>
    /// Places this object at the entity's own cell, 0.2325 units up and nudged by -0.1 along z. The
    /// base is placed at the pin cell's offset from the entity cell, then moved by the pixel
    /// offsets in rotated space. Example: pin cell (12,7), entity cell (10,5), offsets (50,25) give
    /// pinPosition (2,0,-2) and rotatedPosition (2,0,0).
    /// </summary>
    private void RepositionPins( IPinProvider pinProvider )
    {
        var cell = pinProvider.GetPinCell();
        var entity = pinProvider.Entity;
        if ( cell != null && entity != null )
        {
            const float mapTileOffset = 0.2325f;
            // Tile one coords
            var pinPosition = new Vector3( pinProvider.GetPinCell().X - pinProvider.Entity.Spatial.Cell.X, 0, -pinProvider.GetPinCell().Y + pinProvider.Entity.Spatial.Cell.Y );
            // extra pixel correction
            var rotatedPosition = new Vector3( pinProvider.GetOffsetX() / 25f, -pinProvider.GetOffsetY() / 25f + 1, 0 );

            // Reposition base in object tile space
            RepositionPin( transform, pinProvider, Vector3.zero, Vector3.zero, mapTileOffset, rotate: false );

            // Hack to render it visually above.(almost)
            transform.Translate( 0, 0, -0.1f );
            
            // Reposition pin in biome tile space and apply perspective rotation
            RepositionPin( BaseRenderer.transform, pinProvider, pinPosition, rotatedPosition, 0, rotate: true );
        }
    }

    /// <summary>
    /// Transform.Translate works in the transform's own space, so the first move follows the
    /// parent's axes while the identity rotation is set. The second move follows the rotated axes
    /// when rotate is true.
    /// </summary>
    private void RepositionPin( Transform t, IPinProvider pinProvider, Vector3 pinPosition, Vector3 rotatedPosition, float yOffset, bool rotate )
    {
        // Reset
        t.localRotation = Quaternion.identity;
        t.localPosition = Vector3.zero;

        // Reposition position absolute
        t.Translate( pinPosition );

        // Rotate
        if ( rotate )
            t.localRotation = Rotation;

        // Reposition position relative
        t.Translate( rotatedPosition + new Vector3( 0, yOffset, 0f ) );
    }

    public void OnDestroy()
    {
        // don't destroy subscription, since all GameEntityPinComponents use the same.
        _registeredComponents.Remove( _entity );
    }

    void OnDrawGizmos()
    {
        if( BaseRenderer == null || BaseRenderer.sprite == null )
            return;

        Gizmos.matrix = BaseRenderer.transform.localToWorldMatrix;
        Gizmos.DrawWireCube( Vector3.zero, new Vector3( BaseRenderer.sprite.bounds.size.x, BaseRenderer.sprite.bounds.size.y, 0.1f ) * ( 1f + BoundingBoxScale ) );
    }

    public bool HandleRaycast( Ray ray )
    {
        // Hits are tested against the base sprite when it is set, and otherwise against the pin
        // sprite, using world-space centres.
        if( BaseRenderer == null || _spriteRenderer == null ||  BaseRenderer.sprite == null && _spriteRenderer.sprite == null )
            return false;

        var bounds = BaseRenderer.sprite == null
                         ? new Bounds( _spriteRenderer.transform.TransformPoint( _spriteRenderer.sprite.bounds.center ), _spriteRenderer.sprite.bounds.size )
                         : new Bounds( BaseRenderer.transform.TransformPoint( BaseRenderer.sprite.bounds.center ), BaseRenderer.sprite.bounds.size );
        bounds.Expand( bounds.size.x * BoundingBoxScale );

        if ( bounds.IntersectRay( ray ) )
        {
            // Only the head pin is reported as clicked, both to its provider and as a bus message.
            var pinProvider = _displayedPinProviders[0];
            var pinType = _displayedPinTypes[0];
            pinProvider.PinClicked( pinType );

            ServiceLocator.Instance.GetService<IMessageBus>().Publish( new PinClickedMessage( this, pinType ) );

            // Removes the head only if it is still the clicked pair, so that an entry changed
            // during the calls above is not dropped.
            if( _displayedPinProviders.FirstOrDefault() == pinProvider && _displayedPinTypes.FirstOrDefault() == pinType )
            {
                _displayedPinProviders.RemoveAt( 0 );
                _displayedPinTypes.RemoveAt( 0 );
            }

            // Both sprites are cleared so that UpdateUnchecked redraws with the next queued pin.
            _spriteRenderer.sprite = null;
            BaseRenderer.sprite = null;

            UpdateUnchecked();

            return true;
        }

        return false;
    }
}
