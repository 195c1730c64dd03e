/*
 * Unity component that only exposes a public UILabel field for other scripts.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class CardParts : MonoBehaviour
    {
        public UILabel Label;
    }
}
