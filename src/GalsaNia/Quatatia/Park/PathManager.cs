/*
 * Keeps a grid of path attachment ids covering the park rectangle and builds the ground entities
 * that render it: 2x2-cell tiles inside the park, forest border strips around it and a street band
 * on rows 95 to 99. HandleCompletePark fills the grid from server data and lays everything out.
 * ResizePark copies the old grid into a larger one and builds only the new strips. SetPathPreview
 * and CommitPathNetworkChanges edit single cells, rebuild their tile and send setPath actions to
 * the execution batch. Grid lookups subtract the stored park origin, so that origin must be
 * updated before any ground is rebuilt in new coordinates.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park
{
    public class PathManager : IPathManager
    {
        /// <summary>
        /// Flags, so one CreateBorder call can lay several sides; a corner square is added when
        /// either adjacent side is requested.
        /// </summary>
        [System.Flags]
        enum BorderEdge
        {
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8,
        }

        /// <summary>
        /// BorderSize is the thickness in cells of each forest strip; EntranceBorder is the number
        /// of cells cut from the bottom of the bordered height.
        /// </summary>
        public const int BorderSize = 10;
        public const int EntranceBorder = 5;

        /// <summary>
        /// Indexed [x - park origin x, y - park origin y] in cells; 0 means no path, any other
        /// value is an attachment template id.
        /// </summary>
        protected int[,] _pathIds;

        IEntityManager _entityManager;
        IGameEntityFactory _factory;
        List<VOAttachementTemplate> _attachmentTemplates;
        ExecutionBatchManager _executionBatchManager;

        /// <summary>
        /// Park origin and size in cells, the frame that every _pathIds index and border position
        /// is computed against.
        /// </summary>
        int _parkDatacell_x;
        int _parkDatacell_y;
        int _parkDatacell_width;
        int _parkDatacell_height;

        public PathManager(IEntityManager entityManager, IGameEntityFactory factory, ExecutionBatchManager executionBatchManager)
        {
            _entityManager = entityManager;
            _factory = factory;
            _executionBatchManager = executionBatchManager;
        }

        public void DeInitialize()
        {
            _attachmentTemplates = null;
        }

        public void SetTemplates(IEnumerable<VOAttachementTemplate> attachmentTemplates)
        {
            // On the first call, or after DeInitialize cleared the list, the templates are copied
            // as given; later calls merge into the existing list.
            if (_attachmentTemplates == null || _attachmentTemplates.Count == 0)
            {
                _attachmentTemplates = attachmentTemplates.ToList();
            }
            else
            {
                VOAttachementTemplate.UpdateOrExtendTemplates(_attachmentTemplates, attachmentTemplates);
            }
        }

        public IEnumerator HandleCompletePark(VOSortedPaths paths, int cell_x, int cell_y, int cell_width, int cell_height)
        {
            SetNewParkData(cell_x, cell_y, cell_width, cell_height);

            // Each server path entry covers a 2x2 block: entry (x, y) fills cells from (2x -
            // origin x, 2y - origin y) to one more on each axis, so with origin x 10 entry x 7
            // fills columns 4 and 5.
            _pathIds = new int[_parkDatacell_width, _parkDatacell_height];
            foreach (var x in paths.Keys)
            {
                foreach (var y in paths[x].Keys)
                {
                    var entry = paths[x][y];
                    _pathIds[x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y] = entry.prototype_id;
                    _pathIds[x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y] = entry.prototype_id;
                    _pathIds[x * 2 - _parkDatacell_x + 1, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
                    _pathIds[x * 2 - _parkDatacell_x, y * 2 - _parkDatacell_y + 1] = entry.prototype_id;
                }
            }

            // Stages are separated by yield return null so whoever drives this enumerator can
            // spread the work over several steps; the grid is complete before any ground reads it.
            CreateStreet();
            yield return null;
            ReCreateGround(_parkDatacell_x, _parkDatacell_y, _parkDatacell_width, _parkDatacell_height);
            yield return null;

            // The height is cut by EntranceBorder, keeping the border away from the bottom edge;
            // there is no Bottom edge here. The second call lays an outer ring BorderSize wider on
            // each side.
            CreateBorder(_parkDatacell_x, _parkDatacell_y, _parkDatacell_width, _parkDatacell_height - EntranceBorder, BorderEdge.Left | BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
            yield return null;
            CreateBorder(_parkDatacell_x - BorderSize, _parkDatacell_y - BorderSize, _parkDatacell_width + 20, _parkDatacell_height + BorderSize - EntranceBorder, BorderEdge.Left | BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
            yield return null;
        }
        
        void SetNewParkData(int cell_x, int cell_y, int cell_width, int cell_height)
        {
            _parkDatacell_x = cell_x;
            _parkDatacell_y = cell_y;
            _parkDatacell_width = cell_width;
            _parkDatacell_height = cell_height;
        }

        /// <summary>
        /// Only one kind of change is handled per call: width first, then a change at the top. A
        /// height change with an unchanged cell_y keeps the old ids and rebuilds the street, with
        /// no ground for the new rows.
        /// </summary>
        public void ResizePark(int cell_x, int cell_y, int cell_width, int cell_height)
        {
            Logger.Log("Resize", LogLevel.Information);
            // The old grid is kept to be copied into the new array, which starts as all zeros, so
            // cells without old data have no path.
            int[,] oldIds = (int[,])_pathIds.Clone();
            _pathIds = new int[cell_width, cell_height];
            var deltaWidth = cell_width - _parkDatacell_width;
            var deltaHeight = cell_height - _parkDatacell_height;


            if (deltaWidth != 0)
            {
                if (cell_x < _parkDatacell_x)
                {
                    // Growing left: old columns shift right by deltaWidth, so going from x 10
                    // width 20 to x 6 width 24 puts old column 0 at new column 4; the new strip
                    // starts at the new left edge.
                    MergeArrayInto(oldIds, _pathIds, deltaWidth, 0);
                    var oldX = cell_x;
                    // The origin must be updated before ReCreateGround, which indexes _pathIds
                    // relative to it; with the old origin the new strip's cells would give
                    // negative indices.
                    SetNewParkData(cell_x, cell_y, cell_width, cell_height);
                    ReCreateGround(oldX, cell_y, deltaWidth, cell_height);
                    CreateBorder(oldX, cell_y, deltaWidth, cell_height - EntranceBorder, BorderEdge.Left | BorderEdge.Top, PathManager.BorderSize);
                    CreateBorder(oldX - BorderSize, cell_y - BorderSize, deltaWidth + BorderSize, cell_height + BorderSize - EntranceBorder, BorderEdge.Left | BorderEdge.Top, PathManager.BorderSize);
                }
                else
                {
                    // Growing right: old data stays at offset 0 and the new strip begins at the
                    // old right edge, computed before the origin is replaced.
                    MergeArrayInto(oldIds, _pathIds, 0, 0);
                    var oldX = _parkDatacell_x + _parkDatacell_width;
                    SetNewParkData(cell_x, cell_y, cell_width, cell_height);
                    ReCreateGround(oldX, cell_y, deltaWidth, cell_height);
                    CreateBorder(oldX, cell_y, deltaWidth, cell_height - EntranceBorder, BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
                    CreateBorder(oldX, cell_y - BorderSize, deltaWidth + BorderSize, cell_height + BorderSize - EntranceBorder, BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
                }
            }
            else if (deltaHeight != 0 && cell_y < _parkDatacell_y)
            {
                if (cell_y < _parkDatacell_y)
                {
                    // Growing upward: old rows shift down by deltaHeight, and only the new rows at
                    // the top get ground plus left, right and top borders.
                    MergeArrayInto(oldIds, _pathIds, 0, deltaHeight);
                    SetNewParkData(cell_x, cell_y, cell_width, cell_height);
                    ReCreateGround(cell_x, cell_y, cell_width, deltaHeight);
                    CreateBorder(cell_x, cell_y, cell_width, deltaHeight, BorderEdge.Left | BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
                    CreateBorder(cell_x - BorderSize, cell_y - BorderSize, cell_width + 20, deltaHeight + BorderSize, BorderEdge.Left | BorderEdge.Right | BorderEdge.Top, PathManager.BorderSize);
                }
            }
            else
            {
                // Any other change keeps the old ids and stores the new frame only.
                MergeArrayInto(oldIds, _pathIds, 0, 0);
                SetNewParkData(cell_x, cell_y, cell_width, cell_height);
            }
            // The street spans the park width plus 20 cells on each side, so it is rebuilt after
            // every resize.
            CreateStreet();
        }

        void ReCreateGround(int oX, int oY, int width, int height, bool createPathModules = true)
        {
            // Tiles are 2x2 cells, so both axes step by 2 from the given origin; a width and
            // height of 1 still yield the one tile at (oX, oY).
            int ex = width + oX;
            int ey = height + oY;

            List<GameEntity> toAdd = new List<GameEntity>();
            List<GameEntity> toRemove = new List<GameEntity>();

            for (int x = oX; x < ex; x += 2)
            {
                for (int y = oY; y < ey; y += 2)
                {
                    // Rows from 95 down belong to the street band built by CreateStreet and are
                    // never replaced here.
                    if (y > 94)
                    {
                        continue;
                    }
                    // The tile already registered at this cell is removed in the same batch, so
                    // the cell ends up with only the new ground entity.
                    var old = _entityManager.GetGroundEntity(Cell.GetCell(x, y));
                    if (old != null)
                    {
                        toRemove.Add(old);
                    }
                    // Without a grid every tile counts as having no path.
                    int pathId = _pathIds != null ? _pathIds[x - _parkDatacell_x, y - _parkDatacell_y] : 0;
                    var attachmentTemplate = GetAttachementTemplate(pathId);

                    // Tiles with a path take their material from the template's ground_type; id 0
                    // uses the plain base ground.
                    var materialName = pathId > 0 ? "grounds." + attachmentTemplate.ground_type : "grounds.base";
                    var groundEntity = _factory.CreateEntity(materialName);
                    groundEntity.AddModule(new GroundModule() { MaterialName = materialName, TransitionMaterialName = GetTransitionMaterialName(attachmentTemplate) });
                    groundEntity.Renderer.Layer = "Ground";
                    groundEntity.Spatial.Init(x, y, new CellSet(0, 0, 2, 2));

                    // With createPathModules false the tile looks like a path but gets no
                    // PathModule, as SetPathPreview can request.
                    if (pathId > 0 && createPathModules)
                    {
                        groundEntity.AddModule(new PathModule());
                    }
                    toAdd.Add(groundEntity);
                }
            }
            // Old tiles are taken out before the new ones are added under the Ground group.
            _entityManager.RemoveEntities(toRemove);
            _entityManager.AddEntities(toAdd.Where(each => each != null), "Ground");


        }

        /// <summary>
        /// Maps a path ground type to the kerb transition drawn around it; a missing template or
        /// any unlisted type falls back to transitions.transition1.
        /// </summary>
        string GetTransitionMaterialName(VOAttachementTemplate attachementTemplate)
        {
            if (attachementTemplate == null)
            {
                return "transitions.transition1";
            }
            switch (attachementTemplate.ground_type)
            {
                case "ground_path_sand":
                    return "transitions.transition_kerb2";
                case "ground_path_brick":
                case "ground_path_paving1":
                    return "transitions.transition_kerb1";
                case "ground_path_asphalt":
                    return "transitions.transition_kerb3";
                case "ground_path_mosaic1":
                    return "transitions.transition_kerb4";
                case "ground_path_mosaic2":
                case "ground_path_paving2":
                    return "transitions.transition_kerb5";
                case "ground_path_wooden":
                case "ground_path_grass":
                case "ground_path_paving3":
                default:
                    return "transitions.transition1";
            }
        }

        void CreateBorder(int oX, int oY, int width, int height, BorderEdge borders, int borderSize)
        {
            int ex = width + oX;
            int ey = height + oY;
            List<GameEntity> toAdd = new List<GameEntity>();
            List<GameEntity> toRemove = new List<GameEntity>();

            // Left and right strips run the full bordered height beside the area; the top strip
            // spans the width above it.
            if ((borders & BorderEdge.Left) != 0)
            {
                toAdd.Add(CreateBorderGroundEntity(oX - borderSize, oY, borderSize, ey - oY, each => toRemove.Add(each)));
            }
            if ((borders & BorderEdge.Right) != 0)
            {
                toAdd.Add(CreateBorderGroundEntity(ex, oY, borderSize, ey - oY, each => toRemove.Add(each)));
            }
            if ((borders & BorderEdge.Top) != 0)
            {
                toAdd.Add(CreateBorderGroundEntity(oX, oY - borderSize, ex - oX, borderSize, each => toRemove.Add(each)));
            }

            // Corner squares of borderSize by borderSize sit above both top corners; with only Top
            // set, both corners are still added.
            if ((borders & BorderEdge.Left) != 0 || (borders & BorderEdge.Top) != 0)
            {
                toAdd.Add(CreateBorderGroundEntity(oX - borderSize, oY - borderSize, borderSize, borderSize, each => toRemove.Add(each)));
            }
            if ((borders & BorderEdge.Right) != 0 || (borders & BorderEdge.Top) != 0)
            {
                toAdd.Add(CreateBorderGroundEntity(ex, oY - borderSize, borderSize, borderSize, each => toRemove.Add(each)));
            }
            
            // Replaced border ground is removed from the manager and disposed, then the new strips
            // are added under the GameObject group.
            _entityManager.RemoveEntities(toRemove);
            foreach (GameEntity each in toRemove)
            {
                each.Dispose();
            }

            _entityManager.AddEntities(toAdd.Where(each => each != null), "GameObject");
        }
        
        GameEntity CreateBorderGroundEntity (int x, int y, int width, int height, System.Action<GameEntity> toRemoveAction)
        {
            // Only the ground entity registered at the strip's origin cell is looked up for
            // replacement.
            var old = _entityManager.GetGroundEntity(Cell.GetCell(x, y));
            if (old != null)
            {
                toRemoveAction(old);
            }
            var materialName = "enc_ground_forest";
            var groundEntity = _factory.CreateEntity(materialName);
            groundEntity.AddModule(new GroundModule() { MaterialName = materialName, TransitionMaterialName = "transitions.transition1" } );
            groundEntity.Renderer.Layer = "Ground";
            groundEntity.Spatial.Init(x, y, new CellSet(0, 0, width, height));
            
            return groundEntity;
        }
        
        void CreateStreet()
        {
            // Every entity with a GroundModule at row 95 or below counts as street and is removed
            // first, so repeated calls do not stack strips.
            _entityManager.RemoveEntities(_entityManager.GetEntities().Where(each => IsStreet(each)).ToArray());
            var materialName = "grounds.ground_path_street";
            var groundEntity = _factory.CreateEntity(materialName);
            groundEntity.AddModule(new GroundModule() { MaterialName = materialName,TransitionMaterialName = "transitions.transition1"});
            groundEntity.Renderer.Layer = "Ground";
            // The street covers rows 96 to 99 and a one-row base strip sits at row 95; both start
            // 20 cells left of the park and are 40 cells wider than it, so width 40 gives 80
            // cells.
            groundEntity.Spatial.Init(_parkDatacell_x-20, 96, new CellSet(0, 0, _parkDatacell_width + 40, 4));
            _entityManager.AddEntity(groundEntity);

            materialName = "grounds.base";
            groundEntity = _factory.CreateEntity(materialName);
            groundEntity.AddModule(new GroundModule() { MaterialName = materialName, TransitionMaterialName = "transitions.transition1" });
            groundEntity.Renderer.Layer = "Ground";
            groundEntity.Spatial.Init(_parkDatacell_x - 20, 95, new CellSet(0, 0, _parkDatacell_width + 40, 1));
            _entityManager.AddEntity(groundEntity);
        }

        bool IsStreet(GameEntity entity)
        {
            return entity.Spatial.Cell.Y >= 95 && entity.HasModule<GroundModule>();
        }

        public void SetPathPreview(IEnumerable<Cell> cells, int cardId, bool createPathModules)
        {
            int attachmentID;
            // A card id of 0, or a template whose ground_type ends in none, writes 0 into the
            // grid, which ReCreateGround draws as base ground.
            if (cardId == 0)
            {
                attachmentID = 0; // path removal
            }
            else
            {
                // First throws if no template carries this card id.
                var currentAttachment = _attachmentTemplates.First(each => each.card_id == cardId);

                attachmentID = currentAttachment.id;

                if (currentAttachment.ground_type.EndsWith("none"))
                {
                    attachmentID = 0; // path removal
                }
            }
            
            foreach (Cell cell in cells)
            {
                // Only the given cell's id is written; the tile is rebuilt just for cells with
                // even coordinates, the origin of a 2x2 tile, whose id decides its material.
                _pathIds[cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y] = attachmentID;
                
                if (cell.X % 2 == 0 && cell.Y % 2 == 0)
                {
                    ReCreateGround(cell.X, cell.Y, 1, 1, createPathModules);
                }
            }
        }
        
        public void CommitPathNetworkChanges(IEnumerable<Cell> cells, IPlacementInputMode placement)
        {
            foreach (Cell cell in cells)
            {
                // Only tile origins are sent; halving the cell gives the server coordinate used by
                // HandleCompletePark's 2x2 mapping, so cell 14 becomes 7.
                if (cell.X % 2 == 0 && cell.Y % 2 == 0)
                {
                    int attachmentID = _pathIds[cell.X - _parkDatacell_x, cell.Y - _parkDatacell_y];
                    
                    // An id of 0 is sent as prototype 7 rather than 0.
                    var create = new Dictionary<string, object> { { "action", "setPath" }, { "prototype_id", attachmentID == 0 ? 7 : attachmentID }, { "cell_x", cell.X / 2 }, { "cell_y", cell.Y / 2 } };
                    _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(null, -1, -1, create, placement);

                    // The tile is rebuilt with path modules, replacing any preview built without
                    // them.
                    ReCreateGround(cell.X, cell.Y, 1, 1);
                }
                
            }
        }
        
        public int GetPathCardId(Cell cell)
        {
            int x = cell.X - _parkDatacell_x;
            int y = cell.Y - _parkDatacell_y;

            // Cells outside the grid report no card; inside, the attachment id is mapped back to
            // its template's card id, and First throws if no template has that id.
            if (x < 0 || y < 0 || x > _pathIds.GetUpperBound(0) || y > _pathIds.GetUpperBound(1))
            {
                return 0;
            }

            int attachmentId = _pathIds[x, y];
            return attachmentId == 0 ? 0 : _attachmentTemplates.First(each => each.id == attachmentId).card_id;
        }
        
        public bool IsBlocked(Cell cell)
        {
            int x = cell.X - _parkDatacell_x;
            int y = cell.Y - _parkDatacell_y;
            // Outside the grid nothing is blocked, and a cell with any path id is blocked.
            if (x < 0 || y < 0 || x > _pathIds.GetUpperBound(0) || y > _pathIds.GetUpperBound(1))
            {
                return false;
            }

            int id = _pathIds[x, y];
            if (id == 0) //no path there
            {
                return cell.Y > 95; // everything below is blocked
            }
            return true;
        }
        
        VOAttachementTemplate GetAttachementTemplate(int id)
        {
            // Linear search that returns null when no template has the id;
            // GetTransitionMaterialName turns that null into its fallback transition.
            foreach (var t in _attachmentTemplates)
            {
                if (t.id == id)
                {
                    return t;
                }
            }
            return null;
        }

        void MergeArrayInto(int[,] source, int[,] target, int offsetX, int offsetY)
        {
            // Copies every source cell to target at (i + offsetX, j + offsetY); the target must
            // reach at least offset plus source size on each axis, or indexing throws.
            int upperX = source.GetUpperBound(0);
            int upperY = source.GetUpperBound(1);
            for (int i = 0; i <= upperX; i++)
            {
                for (int j = 0; j <= upperY; j++)
                {
                    target[i + offsetX, j + offsetY] = source[i, j];
                }
            }
        }
    }
}
