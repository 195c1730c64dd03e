/*
 * Carries an EffectType and a set of optional parameters for EffectManager.OnShowEffect. Only
 * Effect is set by the constructor, and each effect type reads its own subset, such as GameCell
 * and Amount for money or XP.
 */
using GalsaNia.Core;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ShowEffectMessage : MessageBase
    {
        public ShowEffectMessage(object sender, EffectType effect) : base(sender)
        {
            Effect = effect;
        }

        public EffectType Effect { get; set; }
        public Vector3 ScreenWorldPosition { get; set; }
        public Cell GameCell { get; set; }
        public CellSet GameCells { get; set; }
        public float Delay { get; set; }
        public GameEntity EffectTarget { get; set; }
        public int Amount { get; set; }
        public GameEntity Employee { get; set; }
        public GameEntity ZoomTarget { get; set; }
        public string Text { get; set; }
    }
}
