using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    /// <summary>
    /// Counts the "breed" and "released" stat actions per animal template id, from the server's
    /// counts of earlier sessions (user.getAnimalActions) on. The action data is the animal's card
    /// (UpdateStatActionMessage from BreedingManager and CardManager); the counts feed the breed,
    /// breedrace and release tasks.
    /// </summary>
    public class AnimalActionProvider : IStatActionProvider
    {
        private readonly Dictionary<string, Dictionary<int, int>> _amounts = new Dictionary<string, Dictionary<int, int>>
        {
            { "breed", new Dictionary<int, int>() },
            { "released", new Dictionary<int, int>() }
        };

        public AnimalActionProvider(IStatistics statistics, UserService userService)
        {
            statistics.AddActionProvider(this);
            userService.getAnimalActions.OnComplete += getAnimalActions_OnComplete;
            userService.GetAnimalActions();
        }

        private void getAnimalActions_OnComplete(List<AnimalAction> response)
        {
            foreach (var each in response)
            {
                _amounts[each.Action][each.AnimalId] = each.Amount;
            }
        }

        public bool ProvidesAction(String action)
        {
            return _amounts.ContainsKey(action);
        }

        public int GetActionAmount(String action, int animalId)
        {
            int amount;
            return _amounts[action].TryGetValue(animalId, out amount) ? amount : 0;
        }

        /// <summary>
        /// Number of different animals the action was done for.
        /// </summary>
        public int GetActionSetAmount(String action)
        {
            return _amounts[action].Count(each => each.Value > 0);
        }

        public void ProgressAction(String action, object data, int progress)
        {
            var template = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<AnimalFactory>().GetTemplateByCardID(((ICard)data).Id);
            if (template == null)
            {
                return;
            }

            int amount;
            _amounts[action].TryGetValue(template.id, out amount);
            _amounts[action][template.id] = amount + progress;
        }
    }
}
