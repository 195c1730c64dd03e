/*
 * Keeps a pointer on a target TutorialButton: PointTo stores the button and its PointerConfig, and
 * each Update repositions the pointer only when the target has moved, applying the config's
 * offsets and rotation. The sprite stays hidden until the config's delay has counted down.
 */
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialPointer : MonoBehaviour
    {
        public UISprite Sprite;
        public Animation Animation;
        GameObject _targetGO;
        PointerConfig _currentConfig;
        private Vector3 _position;
        private float delay;

        public TutorialButton TargetButton { get; private set; }

        public void PointTo(TutorialButton button, PointerConfig pointer)
        {
            TargetButton = button;
            this._targetGO = button.gameObject;
            _currentConfig = pointer;
            delay = _currentConfig.Delay;
            Sprite.enabled = delay <= 0;

            // NaN never compares equal, so the Update call below always repositions for the new
            // target.
            _position = new Vector3(float.NaN, float.NaN, float.NaN);
            Update();

            if (Animation != null)
            {
                Animation.Play();
            }
        }

        void Update()
        {
            if (delay > 0)
            {
                // A delay of 0.5 at 60 frames per second shows the sprite after about 30 frames.
                delay -= Time.deltaTime;
                Sprite.enabled = delay <= 0;
            }

            if (_targetGO == null || _currentConfig == null)
                return;

            if (_position.x == _targetGO.transform.position.x
                && _position.y == _targetGO.transform.position.y
                && _position.z == _targetGO.transform.position.z)
            {
                return;
            }

            _position = new Vector3(_targetGO.transform.position.x, _targetGO.transform.position.y, _targetGO.transform.position.z);
            this.transform.position = new Vector3(_targetGO.transform.position.x, _targetGO.transform.position.y, _targetGO.transform.position.z);

            // The world position is copied first and the offsets are then added in local space, so
            // they are measured in the parent's units.
            this.transform.localPosition = new Vector3(
                    this.transform.localPosition.x + _currentConfig.OffsetX,
                    this.transform.localPosition.y + _currentConfig.OffsetY,
                    this.transform.localPosition.z);

            if (Sprite != null)
                Sprite.transform.rotation = Quaternion.AngleAxis(_currentConfig.Rotation, Vector3.forward);
        }
    }
}
