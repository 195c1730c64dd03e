/*
 * Unity render component for agent entities. It builds their sprite children from game object
 * definitions, attaches a SetAnimator to each sprite, tints "colored" elements with a random color
 * and adds a need bubble to visitor agents. On every timed update it advances the AgentModule of
 * each child entity and syncs that entity's flip state and position. Init must run before
 * RecreateVisuals, because it fetches the component repository and registers the "agent" factory
 * that CreateComponent dispatches to. CreateVisualElement is the callback that factory uses to
 * place each sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



using GalsaNia.Core.Game.Entities;

using GalsaNia.Scripts.Rendering;
using GalsaNia.Quatatia.Park;
using System.Linq;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Visitors;

namespace GalsaNia.Quatatia.Modules.Agents
{
    class AgentRenderComponent : EntityRenderComponent, IVisualElementFactory
    {
        public Material AdditiveSpriteMaterial;
        public Material ColoredSpriteMaterial;

        private GameComponentRepository _gameComponentRepo;

        /// <summary>
        /// Keyed by the "type" string of a component reference; Init registers only "agent".
        /// </summary>
        private Dictionary<string, IComponentFactory> _componentFactories = new Dictionary<string, IComponentFactory>();
        public AgentRenderComponent()
        {
        }
        /// <summary>
        /// Builds one sprite child at the parent's origin with identity rotation and unit scale, so
        /// its placement comes entirely from the parent object.
        /// </summary>
        public void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName)
        {
            GameObject o = new GameObject(spriteName);
            o.transform.parent = gameObject.transform;
            o.transform.localPosition = Vector3.zero;
            o.transform.localRotation = Quaternion.identity;
            o.transform.localScale = Vector3.one;
            o.isStatic = true;
            VisualElementComponent elementComponent = o.AddComponent<VisualElementComponent>();
            elementComponent.Flipped = flipped;
            elementComponent.VisualElement = element;
            elementComponent.Refresh();

            // The editor helper is added only when running inside the Unity editor.
            if (Application.isEditor)
            {
                var elementEditor = o.AddComponent<VisualElementEditorComponent>();
                elementEditor.Subject = element;
            }
            var spriteRenderer = o.GetComponent<SpriteRenderer>();
            // Added only when absent, so a renderer already on the object is reused;
            // AddSetAnimator and ApplyMaterial both need it to exist.
            if (spriteRenderer == null)
            {
                spriteRenderer = o.AddComponent<SpriteRenderer>();
            }

            // Sets the default sprite material first, and ApplyMaterial afterwards may replace it
            // for colored elements, so this order matters.
            AddSetAnimator(o, spriteName);

            ApplyMaterial(o.GetComponent<SpriteRenderer>());
        }

        public override bool TimedUpdate(float dtime)
        {
            // Agents advance before the base update runs for this tick.
            UpdateAgents(dtime);
            return base.TimedUpdate(dtime);
        }
        protected override void AddGameEntityComponents(GameEntity entity, GameObject o)
        {
            base.AddGameEntityComponents(entity, o);

            if (entity.HasModule(typeof(AgentModule)))
            {
                AgentModule module = entity.GetModule<AgentModule>();
                // Only agents carrying a ParkVisitorBehaviour get a bubble.
                if (module.Behaviours.OfType<ParkVisitorBehaviour>().FirstOrDefault() != null)
                {
                    GameObject need = new GameObject("NeedBubble", new[] { typeof(SpriteRenderer) });
                    need.transform.parent = o.transform;
                    need.transform.localPosition = Vector3.zero;
                    // Uses world rotation rather than local rotation, so the bubble keeps the same
                    // tilt whatever the parent's rotation.
                    need.transform.rotation = Quaternion.Euler(30, -45, 0);
                    need.transform.localScale = new Vector3(2, 2, 1);
                    var spriteRenderer = need.GetComponent<SpriteRenderer>();
                    spriteRenderer.material = SpriteMaterial;

                    spriteRenderer.sprite = PinBase;
                    spriteRenderer.sortingOrder = 0;
                    VisitorBubbleComponent visitorBubble = need.AddComponent<VisitorBubbleComponent>();
                    visitorBubble.Sprites = PinSprites;
                }
            }
        }

        protected override void ApplyMaterial(SpriteRenderer renderer)
        {
            // Requires a VisualElementComponent on the renderer's object; CreateVisualElement adds
            // one before calling here.
            if (renderer.gameObject.GetComponent<VisualElementComponent>().VisualElement.type == "colored")
            {
                renderer.sharedMaterial = ColoredSpriteMaterial;
                // Each colored renderer gets its own tint, with hue in 0 to 360, saturation in 0.2
                // to 0.8 and value fixed at 0.8. A random value of 0.5 for both draws gives hue
                // 180 and saturation 0.5.
                float hue = UnityEngine.Random.value * 360.0f;
                float saturation = 0.2f + 0.6f * UnityEngine.Random.value;
                float value = 0.8f;
                renderer.color = ColorUtil.ColorFromHSV(hue, saturation, value, 1.0f);
            }
            else
            {
                base.ApplyMaterial(renderer);
            }
        }

        protected override void Init()
        {
            base.Init();
            _gameComponentRepo = _serviceLocator.GetService<GameComponentRepository>();

            _componentFactories["agent"] = new ObjectComponentFactory(this);
            _layerName = "Agent";
        }
        protected override void RecreateVisuals(GameObject gameObject, GameEntity entity)
        {
            // Only the first GameObjectDefinition module is used, and entities without one get no
            // visuals here.
            GameObjectDefinition definition = entity.GetModules<GameObjectDefinition>().FirstOrDefault();
            if (definition != null)
            {
                foreach (GameObjectComponentRef c in definition.Components)
                {
                    // Only components declared for the renderer's current state are created.
                    if (c.state == entity.Renderer.State)
                    {
                        var component = _gameComponentRepo.GetEntry(c.compref);
                        CreateComponent(gameObject, entity, component, c);
                    }
                }
            }
        }

        private void AddSetAnimator(GameObject o, string spriteName)
        {
            var animator = o.AddComponent<SetAnimator>();
            animator.SpriteName = spriteName;

            var renderer = o.GetComponent<SpriteRenderer>();
            renderer.material = this.SpriteMaterial;
        }
        private void AdvanceAgent(GameEntity entity, GameObject gameObject, float dtime)
        {
            AgentModule agentModule = entity.GetModule<AgentModule>();

            if (agentModule != null)
            {
                // Flip state is captured before Advance because jobs may call Spatial.Flip during
                // it. The game object is re-flipped only when the value changed.
                bool flipped = agentModule.Owner.Spatial.Flipped;
                // Bound lazily from the sprite children on the first tick, and retried on each
                // tick while none is found.
                if (agentModule.SetAnimator == null)
                {
                    agentModule.SetAnimator = gameObject.GetComponentInChildren<SetAnimator>();
                }
                agentModule.Advance(dtime);
                if (agentModule.Owner.Spatial.Flipped != flipped)
                {
                    UpdateFlipStateOfEntity(agentModule.Owner.Spatial, gameObject);
                }
                // Position is synced every tick because move jobs change it through
                // Spatial.MoveTo.
                UpdatePositionOfEntity(entity, gameObject);
            }
        }

        private void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
        {
            string type = componentref.type;
            // Component types without a registered factory are skipped silently.
            if (_componentFactories.ContainsKey(type))
            {
                _componentFactories[type].CreateComponent(gameObject, entity, component, componentref);
            }
        }

        private void UpdateAgents(float dtime)
        {
            // Only direct children are visited, and children without a GameEntityComponent are
            // skipped.
            foreach (Transform concreteElement in this.transform)
            {
                GameEntityComponent component = concreteElement.gameObject.GetComponent<GameEntityComponent>();
                if (component != null)
                {
                    GameEntity entity = component.GameEntity;
                    AdvanceAgent(entity, concreteElement.gameObject, dtime);
                }
            }
        }
    }
}
