/*
 * Plays a particle effect on the booster button while the player has boosters and effects are
 * enabled; message bus events set both flags, and Update starts or stops the effect each frame.
 */
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    public class BoosterAvailableEffect : MonoBehaviour
    {
        public ParticleSystem Effect;
        public UIButton BoosterButton;

        private Core.Messages.IMessageBus _bus;

        /// <summary>
        /// Both flags start false, so nothing plays until both messages have arrived.
        /// </summary>
        private bool _cardsAvailable;

        private bool _showEffect;
        
        private void Start()
        {
            _bus = Core.Service.ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>();
            _bus.Subscribe<BoosterCountChangedMessage>(OnBoosterCountChanged);
            _bus.Subscribe<ToggleEffectsMessage>(OnToggleEffects);
        }

        private void Update()
        {
            if (_showEffect && _cardsAvailable)
            {
                // The effect only starts while the button is active; hiding the button later does
                // not stop it.
                if (!Effect.isPlaying && BoosterButton.gameObject.activeInHierarchy)
                {
                    Effect.Play();
                }
            }
            else if (Effect.isPlaying)
            {
                Effect.Stop();
            }
        }

        private void OnBoosterCountChanged(BoosterCountChangedMessage message)
        {
            // NewCount 0 or less stops the effect on the next Update.
            _cardsAvailable = message.NewCount > 0;
        }

        private void OnToggleEffects(ToggleEffectsMessage m)
        {
            _showEffect = m.EnableEffects;
        }
    }
}
