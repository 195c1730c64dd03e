/*
 * Entity module that briefly scales a GameObject up and back down using two linear iTween tweens,
 * while a static counter is raised in the constructor and lowered in the finalizer.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public class GameEntityWobbleModule : IGameEntityModule
    {
        private GameEntity _owner;

        private Vector3 _originalScale;

        public GameEntityWobbleModule(Vector3 magnitude, float duration)
        {
            Magnitude = magnitude;
            Duration = duration;

            InstanceCount++;
        }

        public static int InstanceCount;

        public Vector3 Magnitude { get; set; }

        public float Duration { get; set; }


        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public void Play(GameObject gameObject)
        {
            // The first nonzero scale seen is kept as the rest size, so a replay during a running
            // wobble still returns to it. For example, scale 1 plus magnitude 0.2 grows to 1.2
            // over Duration and returns to 1 after a further Duration.
            if (_originalScale == Vector3.zero)
            {
                _originalScale = gameObject.transform.localScale;
            }
            var scaleMagnitude = _originalScale + Magnitude;

            iTween.ScaleTo(gameObject, iTween.Hash("time", Duration, "scale", scaleMagnitude, "easeType", "linear"));
            iTween.ScaleTo(gameObject, iTween.Hash("time", Duration, "delay", Duration, "scale", _originalScale, "easeType", "linear"));
        }

        ~GameEntityWobbleModule()
        {
            InstanceCount--;
        }
    }
}
