/*
 * Builds a fence from an entity's border tile chunk by placing sections under a new static child
 * object. After the chunk is cleaned up, BuildFence repeatedly finds a tip or corner tile and
 * places the matching corner section. It then repeats the process for edge tiles that begin a run.
 * createFenceSection looks up the section's visual object by name, positions it, renders it
 * through the base class and removes the tiles it covers from the chunk. Each loop stops once a
 * full scan finds no matching tile.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Park;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Scripts.Rendering {
    public class FenceComponentFactory : AbstractComponentFactory {
        public FenceComponentFactory(IVisualElementFactory factory)
            : base(factory) {
        }

        public override void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref) {
            BuildFence(gameObject, entity, component, componentref);
        }

        private void BuildFence(GameObject gameObject, GameEntity entity, GameObjectComponentDefinition component, GameObjectComponentRef componentref) {

            // Container for all sections; it is named after the ref id and sits at the entity's
            // origin.
            GameObject fenceObject = new GameObject(componentref.id);
            fenceObject.transform.parent = gameObject.transform;
            fenceObject.isStatic = true;
            fenceObject.transform.localPosition = Vector3.zero;

            BorderModule borderModule = entity.GetModules<BorderModule>().FirstOrDefault();
            TileChunk fenceChunk = borderModule.GetChunk();

            // The cast to object forces a reference comparison, which bypasses any == overload on
            // TileChunk.
            if ((object)fenceChunk == null) {
                return;
            }

            // clean up initial chunk to have only the outer tiles
            fenceChunk.removeAll(0);

            bool madeAChange;

            // place corners
            do {
                madeAChange = false;
                foreach (Tile tile in fenceChunk.tiles) {
                    if (tile.isTip() || tile.isCorner()) {
                        createTipOrCorner(fenceObject, component, componentref, tile, fenceChunk);
                        madeAChange = true;
                        // The scan restarts after every placement because the placement removes
                        // tiles from the chunk being enumerated.
                        break;
                    }
                }
            } while (madeAChange);

            // place edges
            do {
                madeAChange = false;
                foreach (Tile tile in fenceChunk.tiles) {
                    // Only the first tile of each run triggers a placement; the other tiles in the
                    // run are expected to be covered by the section it places.
                    if (tile.isEdge() && isEdgeStart(tile, fenceChunk)) {
                        createEdge(fenceObject, component, componentref, tile, fenceChunk);
                        madeAChange = true;
                        break;
                    }
                }
            } while (madeAChange);
        }

        /// <summary>
        /// Each of the four edge types maps to one section placed at the tile's own cell.
        /// </summary>
        private void createEdge(GameObject gameObject, GameObjectComponentDefinition _component, GameObjectComponentRef componentRef, Tile tile, TileChunk chunk) {
            if (tile.type == 2) {
                createFenceSection(gameObject, _component, componentRef, "edge_ne", tile.x, tile.y, chunk);
            } else if (tile.type == 4) {
                createFenceSection(gameObject, _component, componentRef, "edge_se", tile.x, tile.y, chunk);
            } else if (tile.type == 8) {
                createFenceSection(gameObject, _component, componentRef, "edge_sw", tile.x, tile.y, chunk);
            } else if (tile.type == 1) {
                createFenceSection(gameObject, _component, componentRef, "edge_nw", tile.x, tile.y, chunk);
            }
        }

        /// <summary>
        /// Each edge type checks one neighbour: type 2 checks x-1, 4 checks y-1, 8 checks x+1 and 1
        /// checks y+1. The tile counts as a start when that neighbour is absent. Example: a type 2
        /// tile at (5,3) starts a run only if (4,3) holds no tile.
        /// </summary>
        private bool isEdgeStart(Tile tile, TileChunk chunk) {
            // we begin our quest to find the corners of fences from the upper left.
            // so by definition there is no edge preceding the N-tile
            if (tile.type == 2) {
                return chunk.getTile(tile.x - 1, tile.y) == null;
            } else if (tile.type == 4) {
                return chunk.getTile(tile.x, tile.y - 1) == null;
            } else if (tile.type == 8) {
                return chunk.getTile(tile.x + 1, tile.y) == null;
            } else if (tile.type == 1) {
                return chunk.getTile(tile.x, tile.y + 1) == null;
            }
            // Any other type is never an edge start, so createEdge only ever receives types 1, 2,
            // 4 and 8.
            return false;
        }


        /// <summary>
        /// Outer corners are anchored one cell from the tile, and inner corners two cells, in a
        /// direction fixed per type. Example: type 3 at (4,4) places outer_corner_n at (4,5), and
        /// type 16 at (4,4) places inner_corner_s at (4,2).
        /// </summary>
        private void createTipOrCorner(GameObject gameObject, GameObjectComponentDefinition _component, GameObjectComponentRef componentRef, Tile tile, TileChunk chunk) {

            if (tile.type == 3) {
                createFenceSection(gameObject, _component, componentRef, "outer_corner_n", tile.x, tile.y + 1, chunk);
            } else if (tile.type == 6) {
                createFenceSection(gameObject, _component, componentRef, "outer_corner_e", tile.x - 1, tile.y, chunk);
            } else if (tile.type == 9) {
                createFenceSection(gameObject, _component, componentRef, "outer_corner_w", tile.x + 1, tile.y, chunk);
            } else if (tile.type == 12) {
                createFenceSection(gameObject, _component, componentRef, "outer_corner_s", tile.x, tile.y - 1, chunk);
            }

            if (tile.type == 16) {
                createFenceSection(gameObject, _component, componentRef, "inner_corner_s", tile.x, tile.y - 2, chunk);
            } else if (tile.type == 32) {
                createFenceSection(gameObject, _component, componentRef, "inner_corner_w", tile.x + 2, tile.y, chunk);
            } else if (tile.type == 128) {
                createFenceSection(gameObject, _component, componentRef, "inner_corner_e", tile.x - 2, tile.y, chunk);
            } else if (tile.type == 64) {
                createFenceSection(gameObject, _component, componentRef, "inner_corner_n", tile.x, tile.y + 2, chunk);
            }
        }

        // create a fence section from the matching visual object of the component,
        // also removing all affected tiles.
        private void createFenceSection(GameObject gameObject, GameObjectComponentDefinition _component, GameObjectComponentRef componentRef, string sectionName, int posX, int posY, TileChunk chunk) {
            // Sections are matched to the component's visual objects by an id equal to the section
            // name.
            VisualObjectDefinition visualObject = _component.visualObjects.Find(vo => vo.id == sectionName);
            GameObject goChild = new GameObject(visualObject.id);
            goChild.transform.parent = gameObject.transform;
            // Tile x maps to world x and tile y to negative z on the ground plane, so (3,2)
            // becomes (3,0,-2).
            goChild.transform.localPosition = new Vector3(posX, 0, -posY);
            goChild.isStatic = true;

            // Fence sections are never flipped.
            CreateVisualObject(goChild, false, visualObject, componentRef);

            foreach (VisualElementDefinition element in visualObject.elements) {
                // Each element's cell offset from the section origin marks a covered tile;
                // removing it keeps later scans from placing the same part again.
                chunk.removeTile(posX + element.cell.X, posY + element.cell.Y);
            }
        }

        protected override string GetSpriteName(GameObjectComponentRef componentref, VisualObjectDefinition visualObject, VisualElementDefinition element) {
            // Unlike the base rule, the skin is always prefixed to the id. Example: skin "wood",
            // id "edge_ne" and suffix "a" give "wood_edge_ne_a".
            string spriteName = componentref.skin + "_" + visualObject.id;

            if (!string.IsNullOrEmpty(element.suffix)) {
                spriteName += "_" + element.suffix;
            }

            return spriteName;
        }

    }
}
