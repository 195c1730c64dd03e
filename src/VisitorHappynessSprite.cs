/*
 * Unity component that picks a sprite from SpriteNames according to the park's happiness level. It
 * refreshes on the park state's onDataReceived event instead of every frame. GetSpriteIndex maps a
 * level between 0 and 1 onto the array, with roundUpAt setting where a fraction rounds up. The
 * sprite name is written only when the index changes.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class VisitorHappynessSprite : MonoBehaviour
{
    public string[] SpriteNames;

    /// <summary>
    /// Fraction above which the scaled level rounds up to the next sprite.
    /// </summary>
    public float roundUpAt = 0.5f;

    private int _old;
    private UISprite _sprite;

    private ParkSimulator _parkSim;

    public void Awake()
    {
        this._parkSim = ServiceLocator.Instance.GetService<ParkSimulator>();
        this._sprite = this.gameObject.GetComponent<UISprite>();
        // -1 matches no index, so the first event always sets a sprite.
        this._old = -1;

        // Depends on the ParkSimulator service being present; a null result throws here. The
        // handler is subscribed here and removed in OnDestroy.
        this._parkSim.GetCurrentParkState().onDataReceived += OnVisitorsChanged;
    }

    public void OnDestroy()
    {
        if (this._parkSim != null)
        {
            this._parkSim.GetCurrentParkState().onDataReceived -= OnVisitorsChanged;
        }
    }

    public void OnVisitorsChanged()
    {
        // Runs on each data update; the same index as before leaves the sprite untouched.
        int index = this.GetSpriteIndex(this._parkSim.GetCurrentParkState().CalcHappynessLevel());

        if (this._old == index)
        {
            return;
        }
        this._old = index;
        this._sprite.spriteName = SpriteNames[index];
    }

    private int GetSpriteIndex(float happyness)
    {
        if (happyness>=1) {
            return SpriteNames.Length - 1;
        }
        // Example with 4 names: 0.6 scales to 2.4, and 0.4 is not above 0.5, so the index is 2;
        // 0.65 scales to 2.6 and gives 3; levels of 1 or more give 3.
        float dig = (happyness * SpriteNames.Length) % 1;
        bool roundUp = dig > roundUpAt;
        return Mathf.Min((int)(happyness * SpriteNames.Length) + (roundUp ? 1 : 0), SpriteNames.Length - 1);
    }
}
