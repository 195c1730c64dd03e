/*
 * Abstract card info for cards with a special use; subclasses implement UseSpecialCard.
 * GetObjectData writes nothing unless overridden.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Cards
{
    [Serializable]
    [JsonObject]
    public abstract class SpecialCard : ISerializable, ICardInfo
    {
        public ICard Card { get; set; }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public abstract void UseSpecialCard();
    }

}
