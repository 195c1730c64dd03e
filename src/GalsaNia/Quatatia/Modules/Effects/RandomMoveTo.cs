/*
 * Moves a floating reward label to a target through chained iTween callbacks. StartMove pops it in
 * from half scale and hops it upward. OnScaleComplete flies it along a curve, Shake bounces it and
 * shrinks it to nothing, and DestroyGameObject removes it. Each stage starts from the previous
 * tween's oncomplete message, so these method names must match the strings given to iTween.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class RandomMoveTo : MonoBehaviour
    {
        private Vector3 _target;

        /// <summary>
        /// With useRandomXOffset, the hop also drifts 0.1–0.15 units left or right, each side with
        /// equal chance; otherwise it goes straight up by 0.2.
        /// </summary>
        public void StartMove(Vector3 target, bool useRandomXOffset)
        {
            _target = target;
            iTween.ScaleFrom(gameObject, iTween.Hash(
                "scale", new Vector3(0.5f, 0.5f),
                "time", 0.3,
                "oncomplete", "OnScaleComplete",
                "easeType", "linear"));
            float xOffset = 0;
            if (useRandomXOffset)
            {
                float[] possibilities = {Random.Range(-0.15f, -0.1f), Random.Range(0.1f, 0.15f)};
                xOffset = possibilities[Random.Range(0, possibilities.Length)];
            }
            iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(xOffset, 0.2f),
                "delay", 0.1,
                "time", 0.4, "easetype", "easeOutElastic"));
        }

        /// <summary>
        /// Builds a three-point path whose middle point is halfway to the target, shifted up to 0.3
        /// units sideways, so the flight bends.
        /// </summary>
        private void OnScaleComplete()
        {
            Vector3 sourceVector = transform.position;
            Vector3[] vectors = new Vector3[3];
            vectors[0] = sourceVector;
            vectors[2] = _target;
            Vector3 diff = _target - sourceVector;
            for (int i = 1; i <= 1; i++)
            {
                Vector3 point = vectors[i - 1] + diff/2;
                point.x += Random.Range(-0.3f, 0.3f);
                vectors[i] = point;
            }
            iTween.MoveTo(gameObject,
                iTween.Hash("path", vectors, "easeType", "easeInOutCubic", "time", 0.75, "oncomplete", "Shake", "delay", 0.3));
        }

        private void Shake()
        {
            iTween.ShakeRotation(gameObject, new Vector3(0, 0, 30), 0.2f);
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.3f, 1.3f), "time", 0.2, "easeType", "easeOutBounce"));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0, 0), "time", 0.1, "easeType", "easeInQuad", "delay", 0.22, "oncomplete", "DestroyGameObject"));
        }

        private void DestroyGameObject()
        {
            NGUITools.Destroy(gameObject);
        }
    }
}
