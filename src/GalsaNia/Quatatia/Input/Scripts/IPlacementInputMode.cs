using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Input.Scripts
{
    /// <summary>
    /// An input mode that places something in the park and waits for the server's answer.
    /// </summary>
    public interface IPlacementInputMode
    {
        IEnumerable<Cell> OccupiedCells { get; }

        void ServerConfirmed();

        void ServerCanceled();

        void Flip();
    }
}
