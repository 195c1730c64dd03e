/*
 * Result of one action inside an executed batch: the action name, a success flag and optional
 * typed payloads (cards, granted XP, balance change, NPC), plus rewards, data and objects kept as
 * raw JSON.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.WebServices.DataTransfer
{
    public class ExecutionBatchResult
    {
        public string action { get; set; }
        public bool success { get; set; }
        public VOCard card { get; set; }
        public List<VOCard> cards { get; set; }
        public ReceivedXp granted_xp { get; set; }
        public BalanceChange balance { get; set; }
        public VONpc npc { get; set; }
        public JToken rewards { get; set; }
        public JToken data { get; set; }
        public JToken objects { get; set; }
    }
}
