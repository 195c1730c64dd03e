/*
 * Holds the employee id attached to a card. The card is built from card JSON by FromJToken,
 * restored through the ISerializable constructor, and written back by GetObjectData after the base
 * data. Using the card publishes a Navigate message that shows the employee window. Both
 * constructors fetch the message bus from the service locator, because neither construction path
 * runs through the other.
 */
using GalsaNia.Core;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace GalsaNia.Quatatia.Modules.Employees
{
    [Serializable]
    [JsonObject]
    public class EmployeeCardInfo : SpecialCard, ISerializable, ICardInfo
    {
        public EmployeeCardInfo() {
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }
        /// <summary>
        /// Reads back the value that GetObjectData stores under the key EmployeeId, so the two key
        /// strings must stay the same.
        /// </summary>
        public EmployeeCardInfo(SerializationInfo info, StreamingContext ctxt) {
            EmployeeId = (int)info.GetValue("EmployeeId", typeof(int));
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }
    
        [JsonProperty("employee_id")]
        public int EmployeeId { get; set; }
        private IMessageBus _messageBus;

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info,context);
            info.AddValue("EmployeeId", EmployeeId);
        }

        public override void UseSpecialCard()
        {
            _messageBus.Publish<Navigate>(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        /// <summary>
        /// Reads employee_id from the card's JSON. The card handler that EmployeeManager registers
        /// calls this only when that value is above zero.
        /// </summary>
        public static EmployeeCardInfo FromJToken(JToken token)
        {
            return new EmployeeCardInfo()
            {
                EmployeeId = token.Value<int>("employee_id")
            };
        }
    }
}
