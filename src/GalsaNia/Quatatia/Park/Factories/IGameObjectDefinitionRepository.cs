/*
 * Stores a GameObjectDefinition under a string id.
 */
namespace GalsaNia.Quatatia.Park.Factories
{
    public interface IGameObjectDefinitionRepository
    {
        void SetGameObjectDefinition (string id, GameObjectDefinition def);
    }
}
