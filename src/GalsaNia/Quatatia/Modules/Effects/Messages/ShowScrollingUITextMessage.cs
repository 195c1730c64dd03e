/*
 * Asks for a floating text label. EffectManager shows Text at Position with a pooled
 * ScrollingUIText, which scrolls it 100 units upward.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ShowScrollingUITextMessage : MessageBase
    {
        public ShowScrollingUITextMessage(object sender, string text, Vector3 position) : base(sender)
        {
            Position = position;
            Text = text;
        }

        public string Text { get; set; }

        public Vector3 Position { get; set; }
    }
}
