using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Pins
{
    /// <summary>
    /// An entity that shows clickable pins above it, offset from its cell.
    /// </summary>
    public interface IPinProvider
    {
        /// <summary>
        /// Handles clicks on the different pins.
        /// </summary>
        /// <param name="type">Specific type wich pin happened</param>
        void PinClicked(String type);

        float GetOffsetX();

        float GetOffsetY();

        Cell GetPinCell();

        /// <summary>
        /// The entity the pins belong to, used when a pin action is passed on.
        /// </summary>
        GameEntity Entity
        {
            get;
        }

        IEnumerable<String> VisiblePins { get; }
    }
}
