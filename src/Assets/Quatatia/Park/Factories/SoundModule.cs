/*
 * Wraps an injected ISoundManager and passes each requested sound name to it unchanged.
 */
using GalsaNia.Quatatia.Modules.Sound;

namespace Assets.Quatatia.Park.Factories
{
    class SoundModule
    {
        private ISoundManager _soundManager;

        public SoundModule(ISoundManager soundManager)
        {
            _soundManager = soundManager;
        }  

        public void PlaySound(string soundName)
        {
            _soundManager.PlaySound(soundName);
        } 
    }
}
