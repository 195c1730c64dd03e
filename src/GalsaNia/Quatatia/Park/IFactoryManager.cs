/*
 * Front over the entity factories: creates entities from cards or park object data, gets a factory
 * by type or by card, and looks up definitions by id and card type.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park
{
    public interface IFactoryManager
    {
		GameEntity CreateNewEntityFromCard(ICard card);
		GameEntity CreateEntity(VOParkObject data);
		/// <summary>
		/// GetFactory&lt;T&gt; puts no constraint on T.
		/// </summary>
		T GetFactory<T>();
		IQuataTiaEntityFactory GetFactoryByCard(ICard card);
        GameObjectDefinition GetGameObjectDefinition(string id, CardType type);
    }
}
