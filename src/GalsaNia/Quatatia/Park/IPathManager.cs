/*
 * Path network contract that queries a cell's path card id and whether it is blocked, and previews
 * and commits path changes. It also resizes the park, loads a complete park, sets attachment
 * templates and de-initializes.
 */
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public interface IPathManager
    {
        int GetPathCardId(Cell cell);
        bool IsBlocked(Cell cell);

        /// <summary>
        /// createPathModules is a flag passed along with the preview cells and card id.
        /// </summary>
        void SetPathPreview(IEnumerable<Cell> cells, int cardId, bool createPathModules);
		void CommitPathNetworkChanges (IEnumerable<Cell> cells, IPlacementInputMode placement);

		void ResizePark (int cell_x, int cell_y, int cell_width, int cell_height);
		/// <summary>
		/// Returns an IEnumerator that the caller must iterate; it takes the sorted paths together
		/// with the park's cell bounds.
		/// </summary>
		IEnumerator HandleCompletePark (VOSortedPaths paths, int cell_x, int cell_y, int cell_width, int cell_height);
		void SetTemplates(IEnumerable<VOAttachementTemplate> vOAttachementTemplate);
		void DeInitialize();
    }
}
