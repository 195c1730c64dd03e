/*
 * Set-up side of the factory manager: clears prototypes, loads them from a
 * GetGamePrototypesResponse and stores definitions by type and id.
 */
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park
{
    public interface IInitializableFactoryManager
    {
        void  ClearProtoypes();
        void HandlePrototypes(GetGamePrototypesResponse response);
        void SetGameObjectDefinition(string type, string id, GameObjectDefinition def);
    }
}
