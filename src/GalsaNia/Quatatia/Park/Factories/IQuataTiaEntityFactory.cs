/*
 * Entity factory that creates game entities from a template id, a card id or VOParkObject data. It
 * looks up templates by card id, template id or object type, and gives card image names and game
 * object definitions.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
    public interface IQuataTiaEntityFactory
	{
        GameEntity CreateNewEntityByTemplateId(int templateId);
        GameEntity CreateNewEntityFromCard(int cardId);

        string GetCardImageName(int cardID);

        VOParkObjectTemplate GetTemplateByCardID(int cardId);
        VOParkObjectTemplate GetTemplate(int templateId);
        VOParkObjectTemplate GetTemplateByType(string gameObjectType);

        /// <summary>
        /// CreateEntity takes existing park object data, while the two CreateNew methods start from
        /// ids.
        /// </summary>
        GameEntity CreateEntity(VOParkObject data);

        GameObjectDefinition GetGameObjectDefinition(string id);
    }
}
