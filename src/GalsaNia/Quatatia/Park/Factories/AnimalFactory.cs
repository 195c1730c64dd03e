/*
 * Builds animal entities from a template and its animal data, passing "animals" to the base
 * factory. AddModules lets the base add its modules first. It then attaches the placement rules, a
 * data provider that gets the execution batch manager, a standard pin and a wobble effect. The
 * renderer state is chosen from the animal's gender. A baby module is added only when the template
 * has a parent id.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Factories {

    public class AnimalFactory : GenericFactory<VOAnimalsTemplate, VOAnimal> {

        public AnimalFactory(IMessageBus messageBus, ExecutionBatchManager exectionBatchManager, GalsaNia.Quatatia.Modules.Sound.ISoundManager soundManager) : base(messageBus, "animals", exectionBatchManager, soundManager) {
        }

        protected override void AddModules(GameEntity entity, VOAnimalsTemplate template, VOAnimal data, GameObjectDefinition gameObjectDefinition) {
            // Base modules go first, so the modules added below come after them in the entity's
            // module order.
            base.AddModules(entity, template, data, gameObjectDefinition);
            entity.AddModule(new AnimalPlacementModule(entity));
            entity.AddModule(new AnimalDataProvider(entity, template, data, this._executionBatchManager));
            entity.AddModule(new EntityModules.PinModule(_messageBus, EntityModules.PinModule.PIN_BASE_STANDARD));
            entity.AddModule(new Simulation.GameEntityWobbleModule(EntityEffectValues.ANIMAL_WOBBLE_MAGNITUDE, EntityEffectValues.ANIMAL_WOBBLE_DURATION));

            // Any gender other than FEMALE renders with the "male" state.
            entity.Renderer.State = data.Gender == AnimalGender.FEMALE ? "female" : "male";

            // The baby module receives both the message bus and the batch manager, unlike the
            // other modules added here.
            if (template.parent_id.HasValue) {
                entity.AddModule(new EntityModules.BabyModule(data, entity, this._messageBus, this._executionBatchManager));
            }
        }
    }
}
