/*
 * Shows a label at a position and plays its tween from there to 100 units higher. EffectManager
 * reuses instances once their GameObject is inactive.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class ScrollingUIText : MonoBehaviour
    {
        public UILabel Label;
        public UIPlayTween PlayTween;
        public TweenPosition PositionTween;

        public void Show(string text, Vector3 position)
        {
            Label.text = text;
            transform.position = position;
            PositionTween.from = position;
            PositionTween.to = new Vector3(position.x, position.y + 100);
            PlayTween.Play(true);
        }

        public void OnTweenFinished()
        {
        }
    }
}
