using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class BreedingPinComponent : MonoBehaviour
    {
        /// <summary>
        /// This fixed tilt makes the sign face the camera; RepositionPin applies it after the cell
        /// offset.
        /// </summary>
        private static readonly Quaternion Rotation = Quaternion.Euler(30, -45, 0);

        private SpriteRenderer _spriteRenderer;

        public Sprite[] Sprites;

        private GameEntity _entity;
        private static System.Random _random = new System.Random();
        /// <summary>
        /// This dictionary is only ever removed from here, never added to.
        /// </summary>
        private static readonly Dictionary<GameEntity, GameEntityPinComponent> _registeredComponents = new Dictionary<GameEntity, GameEntityPinComponent>();
        private EnclosureBreedingModule _displayedPinProvider;

        /// <summary>
        /// These are static and shared by all pins, capping how many signs can be repositioned in a
        /// single frame.
        /// </summary>
        private static int _updateFrame;
        private static int _updateCount;

        private float _updateTime = 0;

        private const int MaxUpdateCount = 10;

        private const float UpdatePause = 2;

        /// <summary>
        /// Zero means the click box matches the sprite bounds exactly.
        /// </summary>
        private const float BoundingBoxScale = 0;

        private bool _pinVisible = true;

        public int SortingOrder
        {
            get { return _spriteRenderer.sortingOrder; }
        }

        public void Start()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _spriteRenderer.sprite = null;
            // This assumes the parent carries a GameEntityComponent; otherwise Start throws.
            _entity = transform.parent.GetComponent<GameEntityComponent>().GameEntity;
            _displayedPinProvider = _entity.GetModules<EnclosureBreedingModule>().FirstOrDefault();
        }

        public void Update()
        {
            // Each pin rechecks at most every UpdatePause seconds.
            if (_displayedPinProvider == null || Time.time < UpdatePause + _updateTime)
            {

                return;
            }

            // Random jitter of 0 to 0.4 s spreads out pins created together. Adding it to the
            // current time plus the 2 s pause means the next check comes 2.0 to 2.4 s later.
            _updateTime = Time.time + ((float)_random.NextDouble() * 0.2f * UpdatePause);

            int frame = Time.frameCount;

            // When ten pins have already moved this frame, the tick is skipped and retried after
            // the next pause rather than next frame.
            if (_updateFrame == frame && _updateCount >= MaxUpdateCount)
            {
                return;
            }

            if (_updateFrame != frame)
            {
                _updateFrame = frame;
                _updateCount = 0;
            }

            UpdateUnchecked();
        }


        private void UpdateUnchecked()
        {
            // The pin shows only while the module holds a current breeding.
            _pinVisible = _displayedPinProvider.CurrentBreeding != null;

            if(_spriteRenderer.sprite != null && !_pinVisible)
            {
                _spriteRenderer.sprite = null;
            }
            
            // Repositioning is needed on first show or when the module requests it; a visible pin
            // that already has a sprite is left alone.
            if (_spriteRenderer.sprite == null || _displayedPinProvider.UpdatePinPosition)
            {
                if (_pinVisible)
                {
                    _spriteRenderer.sprite = Sprites.FirstOrDefault(each => each.name == "breed_sign_n");

                    // A missing sprite only logs a warning. Because it stays null, the pin is
                    // re-placed on every allowed tick.
                    if (_spriteRenderer.sprite == null) { GalsaNia.Core.Utils.Logger.Log("[Pin] Pin icon not found! - breed_sign_n", Core.Utils.LogLevel.Warning); }
                    
                    Cell pinPosition = _displayedPinProvider.GetBreedingPinPosition();

                    // The cell where the entity is located
                    Vector3 unrotatedReallyRealCellPosition = new Vector3((pinPosition.X - _displayedPinProvider.Owner.Spatial.Cell.X), 0, -pinPosition.Y + _displayedPinProvider.Owner.Spatial.Cell.Y);

                    // Uses Rotiation to position the pin on the down-right cell of the entity
                    RepositionPin(transform, _displayedPinProvider, unrotatedReallyRealCellPosition, Vector3.zero, 0.23250f);

                    // Only actual repositioning counts toward the per-frame cap.
                    _updateCount++;
                    // Nudges the sign toward the camera in its rotated space so it draws in front
                    // of the enclosure.
                    transform.Translate(0, 0, -0.1f);
                    _displayedPinProvider.UpdatePinPosition = false;
                }
            }
        }
        /// <summary>
        /// Repositions the pin.
        /// </summary>
        /// <param name="t">Pin</param>
        /// <param name="pinPosition">Position of the Pin: the cell where the entity (or rather its Cell reference) is</param>
        /// <param name="yOffset">Offset that is not affected by the rotation: IS NECESSARY, since the entity to wich the breeding refers.. is in the same cell that is used to rotate the pin</param>
        /// <param name="rotatedPosition">Mutates the Transform to be relative to this new space transform</param>
        private void RepositionPin(Transform t, EnclosureBreedingModule pinProvider, Vector3 pinPosition, Vector3 rotatedPosition, float yOffset)
        {
            // First move my full rotated position to the origin
            t.localRotation = Quaternion.identity;
            // Resetting first makes repositioning idempotent, so repeated calls do not accumulate
            // offsets.
            t.localPosition = Vector3.zero;

            // Move to pin position
            t.Translate(pinPosition);

            // Rotate
            t.localRotation = Rotation;

            // Only doe the translation afterwards so it does not need to be rotated
            t.Translate(rotatedPosition + new Vector3(0, yOffset, 0));
        }

        public void OnDestroy()
        {
            if (_entity != null)
            {
                // Removing the entry keeps the static dictionary from holding destroyed entities.
                _registeredComponents.Remove(_entity);
            }
        }

        private  void OnDrawGizmos()
        {
            if (_spriteRenderer == null || _spriteRenderer.sprite == null)
            {
                return;
            }

            Gizmos.matrix = _spriteRenderer.transform.localToWorldMatrix;
            Gizmos.DrawWireCube(
                Vector3.zero, 
                new Vector3(_spriteRenderer.sprite.bounds.size.x, _spriteRenderer.sprite.bounds.size.y, 0.1f) * 1f);
        }


        /// <summary>
        /// Returns true only when the ray hits a visible sign, and only then opens the breeding
        /// window.
        /// </summary>
        public bool HandleRaycast(Ray ray)
        {
            if (_spriteRenderer == null || _spriteRenderer.sprite == null)
            {
                return false;
            }

            // The box uses the sprite's local size without scale or rotation; only its centre is
            // transformed.
            var bounds = new Bounds(_spriteRenderer.transform.TransformPoint(_spriteRenderer.sprite.bounds.center), _spriteRenderer.sprite.bounds.size);

            bounds.Expand(bounds.size.x * BoundingBoxScale);

            if (bounds.IntersectRay(ray))
            {
                _displayedPinProvider.BreedingPinClicked();
                return true;
            }
            return false;
        }
    }
}
