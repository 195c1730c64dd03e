/*
 * Shows a need icon above a visitor and, when a ray hits the icon, opens the card shop filtered
 * for that need. Start wires the sprite renderer, the parent's game entity and its
 * ParkVisitorBehaviour. Outside the tutorial, Update refreshes the icon roughly every two seconds,
 * and a static counter shared by all bubbles caps icon assignments per frame. UpdateUnchecked
 * picks the sprite from the visitor's BubbleNeed, and HandleRaycast maps the same need to a
 * CardFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Visitors {

	/// <summary>
	/// Unity adds a SpriteRenderer along with this component, so the GetComponent call in Start
	/// finds one.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class VisitorBubbleComponent : MonoBehaviour {

		public Sprite[] Sprites;

		private readonly static Dictionary<GameEntity, GameEntityPinComponent> _registeredComponents = new Dictionary<GameEntity, GameEntityPinComponent>();

		private static readonly Quaternion Rotation = Quaternion.Euler(30, -45, 0);

		private static System.Random _random = new System.Random();

		public int SortingOrder {
			get { return _spriteRenderer.sortingOrder; }
		}

		public bool HandleRaycast(Ray ray) {
			// Within this class the sprite is only assigned in UpdateUnchecked, which runs only
			// with a visitor behaviour, so a non-null sprite also means GetCardFilter has a
			// visitor to read.
			if (_spriteRenderer == null || _spriteRenderer.sprite == null) {
				return false;
			}

			var t = _spriteRenderer.transform;
			var localBounds = _spriteRenderer.sprite.bounds;
			var worldCenter = t.TransformPoint(localBounds.center);
			// The box is centred at the sprite's world position but keeps its local size, so
			// transform scale is ignored; with BoundingBoxScale at 0, Expand adds nothing.
			var bounds = new Bounds(worldCenter, localBounds.size);
			var v = bounds.size;
			bounds.Expand(v.x * BoundingBoxScale);
			if (bounds.IntersectRay(ray)) {
				// Open the window to display the cards
				var windowAction = new ShopWindowAction {
					Filter = GetCardFilter()
				};
				var navigate = new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, windowAction);
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(navigate);
				return true;
			}

			return false;
		}

		public void OnDestroy() {
			if (_entity != null) {
				_registeredComponents.Remove(_entity);
			}
		}

		public void Start() {
			_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
			_spriteRenderer.sprite = null;
			// Needs a parent whose GameEntityComponent holds the entity, and First throws if the
			// entity has no AgentModule; a missing visitor behaviour only leaves _visitorBehaviour
			// null, which Update checks.
			_entity = transform.parent.GetComponent<GameEntityComponent>().GameEntity;
			_visitorBehaviour = _entity.GetModules<Agents.AgentModule>().First().Behaviours.OfType<ParkVisitorBehaviour>().FirstOrDefault();
			_spriteNames[JobType.Decorations.ToString()] = "need_deco";
			_spriteNames[JobType.Enclosures.ToString()] = "need_animals";
			_spriteNames[JobType.Food.ToString()] = "need_food";
			_spriteNames[JobType.Souvenirs.ToString()] = "need_souvenir";
			_spriteNames[JobType.Toilets.ToString()] = "need_toilette";
			_spriteNames[JobType.Wastebins.ToString()] = "need_trash";

			_tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
		}

		public void Update() {
			if (_tutorialManager.InTutorial || _visitorBehaviour == null || Time.time < UpdatePause + _updateTime) {
				return;
			}

			// The next run waits until Time.time reaches UpdatePause plus this value, 2 to 2.4
			// seconds from now. The timer advances before the frame cap is checked, so a bubble
			// turned away by the cap waits for its next slot.
			_updateTime = Time.time + (float)_random.NextDouble() * 0.2f * UpdatePause;

			var frame = Time.frameCount;
			// _updateFrame and _updateCount are static, so all bubbles share the cap of
			// MaxUpdateCount sprite assignments per frame, and the first call in a new frame
			// resets the count.
			if (_updateFrame == frame && _updateCount >= MaxUpdateCount) {
				return;
			}

			if (_updateFrame != frame) {
				_updateFrame = frame;
				_updateCount = 0;
			}

			UpdateUnchecked();
		}

		private CardFilter GetCardFilter() {
			CardFilter filter = new CardFilter();
			// No need or an unmapped one keeps the default filter; Food and Souvenirs share one
			// filter, as do Toilets and Wastebins.
			if (_visitorBehaviour.BubbleNeed == JobType.Decorations) {
				filter = new CardFilter(CardType.Decoration, 2);
			} else if (_visitorBehaviour.BubbleNeed == JobType.Enclosures) {
				filter = new CardFilter(CardType.Animal);
			} else if (_visitorBehaviour.BubbleNeed == JobType.Food) {
				filter = new CardFilter(CardType.Building, 1);
			} else if (_visitorBehaviour.BubbleNeed == JobType.Souvenirs) {
				filter = new CardFilter(CardType.Building, 1);
			} else if (_visitorBehaviour.BubbleNeed == JobType.Toilets) {
				filter = new CardFilter(CardType.Building, 4);
			} else if (_visitorBehaviour.BubbleNeed == JobType.Wastebins) {
				filter = new CardFilter(CardType.Building, 4);
			}

			return filter;
		}
		private string GetSpriteName(JobType jobType) {
			// Null for an unknown job type makes the sprite search in UpdateUnchecked find nothing
			// and log an error.
			if(_spriteNames.ContainsKey(jobType.ToString())) {
				return _spriteNames[jobType.ToString()];
			}
			else {
				return null;
			}
		}

		void OnDrawGizmos() {
			if (_spriteRenderer == null || _spriteRenderer.sprite == null) {
				return;
			}

			Gizmos.matrix = _spriteRenderer.transform.localToWorldMatrix;
			Gizmos.DrawWireCube(Vector3.zero, new Vector3(_spriteRenderer.sprite.bounds.size.x, _spriteRenderer.sprite.bounds.size.y, 0.1f ) * 1f);
		}

		/// <summary>
		/// This method is used to keep the pin above the visitor and in the same rotation as the ground layer tiles
		/// </summary>
		private void RepositionPin(Transform t, ParkVisitorBehaviour pinProvider, Vector3 pinPosition, Vector3 rotatedPosition, float yOffset) {
			// Resetting rotation and position first makes the result independent of earlier calls;
			// Translate moves in local space, so pinPosition follows the untilted axes and the
			// second offset follows the tilted ones.
			t.localRotation = Quaternion.identity;
			t.localPosition = Vector3.zero;
			t.Translate(pinPosition);
			t.localRotation = Rotation;
			t.Translate(rotatedPosition + new Vector3(0, yOffset, 0));
		}

		private void UpdateUnchecked() {
			// Calculate desired visibility
			_pinVisible = _visitorBehaviour.BubbleNeed != null;

			// Remove sprite if not visible
			if (_spriteRenderer.sprite != null && !_pinVisible) {
				_spriteRenderer.sprite = null;
			}

			// Find sprite if visible
			if (_spriteRenderer.sprite == null && _pinVisible) {
				// A shown sprite stays until BubbleNeed becomes null, so switching from one need
				// straight to another keeps the old icon.
				_spriteRenderer.sprite = Sprites.FirstOrDefault(each => each.name == GetSpriteName(_visitorBehaviour.BubbleNeed));
				if(_spriteRenderer.sprite == null) {
					Logger.Log("[Pin] Pin icon not found! - " + _visitorBehaviour.BubbleNeed, LogLevel.ERROR);
				}
				// Because RepositionPin resets the position, the z nudge applied after it does not
				// build up over repeated assignments.
				RepositionPin(transform, _visitorBehaviour, Vector3.zero, Vector3.zero, 1.9f);
				++_updateCount;

				// Move gameobject to the front
				transform.Translate(0, 0, -0.1f);
			}
		}

		private SpriteRenderer _spriteRenderer;
		private GameEntity _entity;
		private float _updateTime;
		private ParkVisitorBehaviour _visitorBehaviour;

		private bool _pinVisible = true;

		private ITutorialManager _tutorialManager;


		private Dictionary<string, string> _spriteNames = new Dictionary<string, string>();

		private const float BoundingBoxScale = 0;
		private const int MaxUpdateCount = 10;
		private const float UpdatePause = 2f;

		private static int _updateCount;
		private static int _updateFrame;
	}
}
