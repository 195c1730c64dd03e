/*
 * Unity component that shows the park's visitor count on a UILabel. It polls the ParkSimulator
 * service every frame and rewrites the text only when the number changes.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class VisitorCountLabel : MonoBehaviour
{
    private UILabel _label;
    private int _old;

    private ParkSimulator _parkSim;

    public void Awake()
    {
        this._parkSim = ServiceLocator.Instance.GetService<ParkSimulator>();
        this._label = this.gameObject.GetComponent<UILabel>();
        // Seeds the last shown value from the label's starting text; text that is not a number
        // leaves 0.
        int.TryParse(this._label.text, out this._old);
    }

    public void Update()
    {
        // Shows 0 when no ParkSimulator service was found.
        int count = 0;
        if (this._parkSim != null)
        {
            count = this._parkSim.GetCurrentParkState().CountVisitors();
        }

        if (this._old != count)
        {
            this._old = count;
            this._label.text = count.ToString();
        }
    }
}
