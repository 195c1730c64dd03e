/*
 * Builds entity visuals for the "GameObject" layer. For each entity it reads the
 * GameObjectDefinition module, takes the component references that match the entity's current
 * renderer state, and hands each one to a factory chosen by its type. The object and fence
 * factories are given this component, whose CreateVisualElement adds a sprite child, positions it
 * with VisualElementComponent, and then attaches a set animator or applies sprites according to
 * the element type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Scripts.Rendering;
using GalsaNia.Core.Service;



  class ParkRenderComponent 
  : EntityRenderComponent
  , IVisualElementFactory
  {
	
	
    private GameComponentRepository _gameComponentRepo;
    private Dictionary<string, IComponentFactory> _componentFactories = new Dictionary<string,IComponentFactory>();


    protected override void Init() {
      base.Init();
      _gameComponentRepo = _serviceLocator.GetService<GameComponentRepository>();

      _componentFactories["object"] = new ObjectComponentFactory(this);
      // "animatedobject" reuses the object factory instance, so both types are built the same way.
      _componentFactories["animatedobject"] = _componentFactories["object"];
      _componentFactories["fence"] = new FenceComponentFactory(this);
      _componentFactories["ground"] = new GroundComponentFactory();

      // This is the same layer name ParkInputComponent queries when it looks for context-menu
      // targets.
      _layerName = "GameObject";
    }

  protected override void RecreateVisuals(GameObject gameObject, GalsaNia.Core.Game.Entities.GameEntity entity)
{
   var def = entity.GetModules<GameObjectDefinition>().FirstOrDefault();

   if (def != null)
   {
     foreach (var rendererData in def.Components)
     {
         if (rendererData.state == entity.Renderer.State)
         {

           var data = _gameComponentRepo.GetEntry(rendererData.compref);

           CreateComponent(gameObject, entity, data, rendererData);
         }
     }
   }
}

    private void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref)
    {
        string type = componentref.type;
        // Types without a registered factory are skipped silently.
        if (_componentFactories.ContainsKey(type))
        {
            _componentFactories[type].CreateComponent(gameObject, entity, component, componentref);
        }
    }

    public void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped, VisualElementDefinition element, string spriteName)
    {
        var visualElemge = new GameObject(spriteName);
        visualElemge.isStatic = true;
        visualElemge.transform.parent = gameObject.transform;

        var c = visualElemge.AddComponent<VisualElementComponent>();
        c.Flipped = flipped;
        c.VisualElement = element;
        // Refresh places the child from the element's cell and offsets, so Flipped and
        // VisualElement must be set before it is called.
        c.Refresh();

        if (element.type == "movieclip")
        {
            AddSetAnimator(visualElemge, spriteName);

        }


        if (element.type == "image" || element.type == "colored")
        {
            TryToApplySprites(visualElemge, spriteName, resourcePack);
        }

    }

    private void AddSetAnimator(GameObject o, string spriteName)
    {
        // SetAnimator requires a SpriteRenderer, so AddComponent adds one too, and the
        // GetComponent below finds it.
        var setAnimator = o.AddComponent<SetAnimator>();
        setAnimator.SpriteName = spriteName;
         var sr = o.GetComponent<SpriteRenderer>();
         sr.material = this.SpriteMaterial;
    }
}
