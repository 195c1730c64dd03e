/*
 * Plants decorative scatter objects in rings around the park's cell rectangle and rebuilds them
 * when those bounds change. Update compares the park data's rectangle with the last planted one
 * and starts a recreate coroutine when they differ. Each run takes a new generation number, so
 * older runs stop at their next cell. A run first deactivates all placed objects into per-brush
 * pools, then walks PaddingBorder rings outward, asking the nested Randomizer whether to plant
 * each cell and with which brush. It then reuses a pooled object or builds a new one through the
 * object factory. The Randomizer is reseeded on every run, so the same rectangle yields the same
 * layout.
 */
namespace GalsaNia.Quatatia.Modules.Scatter
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Utils;
    using GalsaNia.Scripts.Rendering;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.ValueObjects;

    using UnityEngine;
    using Logger = GalsaNia.Core.Utils.Logger;
    using Random = System.Random;

    internal class ScatterRenderComponent : EntityRenderComponent, IVisualElementFactory
    {
        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            this._layerName = "Scatter";

            this._gameComponentRepo = ServiceLocator.Instance.GetService<GameComponentRepository>();

            // The factory receives this component, which implements IVisualElementFactory through
            // CreateVisualElement.
            this._objectFactory = new ObjectComponentFactory(this);
            // The first run uses a fixed rectangle rather than park data, and Update replaces that
            // layout once park data exists and differs from it. This overload returns an
            // IEnumerable, which is why GetEnumerator is called for StartCoroutine.
            this.StartCoroutine(this.StartRecreate(new Rectangle2D(50, 50, 50, 50)).GetEnumerator());
        }

        /// <summary>
        /// Recreates the scatter when the park bounds have changed.
        /// </summary>
        public void Update()
        {
            // Park data can be absent. IsInvalid and StartRecreate both read its fields, so
            // nothing is checked until it exists.
            if (this.InstanceManager.Current.ParkManager.ParkData == null)
            {
                return;
            }

            // StartCoroutine runs the iterator up to its first yield immediately, and that step
            // stores the new rectangle in _rectanglePlanted. As a result, the next frame no longer
            // sees a mismatch and does not start a second run.
            if (this.IsInvalid())
            {
                this.StartCoroutine(this.StartRecreate());
            }
        }

        #endregion Public Methods
        
        #region Private Properties

        private IInstanceManager InstanceManager
        {
            get
            {
                // Resolved lazily on first use and cached afterwards.
                return this._instanceManager
                       ?? (this._instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>());
            }
        }

        #endregion Private Properties

        #region Private Methods
        
        private IEnumerator StartRecreate()
        {
            var rectangle = new Rectangle2D(
                this.InstanceManager.Current.ParkManager.ParkData.cell_x,
                this.InstanceManager.Current.ParkManager.ParkData.cell_y,
                this.InstanceManager.Current.ParkManager.ParkData.cell_width,
                this.InstanceManager.Current.ParkManager.ParkData.cell_height);
            // Wraps the IEnumerable overload as the non-generic IEnumerator that StartCoroutine
            // takes.
            return StartRecreate(rectangle).Cast<object>().GetEnumerator();
        }

        private IEnumerable StartRecreate(Rectangle2D rectangle)
        {
            // Reseeding here makes every run draw the same random sequence, so an unchanged
            // rectangle replants the same pattern.
            this._randomizer.Reset();
            this._rectanglePlanted = rectangle;

            // wait for repository to load definitions
            yield return new WaitForEndOfFrame();

            // Each run takes a new generation number. A run that later sees _recreateCount differ
            // from its own number abandons its work, leaving the newest run to finish.
            var recreateVisuals = this.RecreateVisuals(++this._recreateCount, rectangle);
            while (recreateVisuals.MoveNext())
            {
                yield return recreateVisuals.Current;
            }

            // _newGameObjects counts only objects built during this run, not pooled ones that were
            // reused.
            Logger.Log("[Scatter] StartRecreate done, built new: " + this._newGameObjects);

            // wait one frame to let stuff settle down
            yield return null;
        }

        private bool IsInvalid()
        {
            var data = this.InstanceManager.Current.ParkManager.ParkData;
            // Any difference in position or size between the park's cell rectangle and the planted
            // one counts as invalid.
            return data.cell_x != this._rectanglePlanted.X
                   || data.cell_y != this._rectanglePlanted.Y
                   || this._rectanglePlanted.Width != data.cell_width
                   || this._rectanglePlanted.Height != data.cell_height;
        }

        private IEnumerator RecreateVisuals(int count, Rectangle2D rectangle)
        {
            // All previously placed objects return to the pools before planting, so any object not
            // reused in this run stays inactive.
            this.StoreChildren();
            yield return null;

            this._newGameObjects = 0;
            var placed = 0;

            // n is the ring index, where 0 lies next to the park and PaddingBorder - 1 is the
            // outermost ring. The Randomizer's odds depend on it.
            for (var n = 0; n < PaddingBorder; n++)
            {
                foreach (var each in this.IterateCells(n, rectangle))
                {
                    // Checked for every cell, so a stale run stops at its next cell even in the
                    // middle of a ring.
                    if (this._recreateCount != count)
                    {
                        yield break;
                    }

                    var thicknessLevel = this._randomizer.ScatterThicknessToPlant(n);
                    // A negative level means the random draw fell past the total planting chance
                    // for this ring, so the cell stays empty.
                    if (thicknessLevel < 0)
                    {
                        continue; // do not plant!
                    }
                    var brush = this._randomizer.GetBrush(thicknessLevel);

                    // select brush corresponding to the thickness level and the position
                    while (!this._gameComponentRepo.Contains(brush))
                    {
                        // Waits frame by frame until the repository holds the brush's definition,
                        // because AttachScatterObject reads that entry when it builds.
                        yield return new WaitForEndOfFrame();
                    }

                    if (this.AttachScatterObject(brush, each))
                    {
                        placed++;
                    }

                    // Only newly built objects count toward PlaceAtOnce: after 100 builds the run
                    // yields a frame and resets the count. Reused pooled objects never trigger
                    // this wait.
                    if (placed == PlaceAtOnce)
                    {
                        yield return new WaitForEndOfFrame();
                        placed = 0;
                    }
                }
            }
        }

        private void StoreChildren()
        {
            foreach (var key in this._usedGameObjectsByBrush.Keys)
            {
                // Creates the matching unused list the first time a brush is pooled.
                if (!this._unusedGameObjectsByBrush.ContainsKey(key))
                {
                    this._unusedGameObjectsByBrush.Add(
                        key, new List<GameObject>());
                }

                // move all children away
                for (var i = 0; i < this._usedGameObjectsByBrush[key].Count; i--, i++)
                {
                    // The loop's update step decrements and then increments i, so i stays 0. Each
                    // pass moves the first used object to the unused pool and removes it, and the
                    // loop ends when the used list is empty.
                    var used = this._usedGameObjectsByBrush[key][i];
                    used.SetActive(false);
                    this._unusedGameObjectsByBrush[key].Add(used);
                    this._usedGameObjectsByBrush[key].RemoveAt(i);
                }
            }
        }

        private bool AttachScatterObject(string brush, Cell cell)
        {
            GameObject gameObject;
            bool isNew;
            // A new object is built only when this brush has no pooled object left. Otherwise the
            // first pooled one is taken and reactivated.
            if (!this._unusedGameObjectsByBrush.ContainsKey(brush)
                || this._unusedGameObjectsByBrush[brush].Count == 0)
            {
                var gameObjectComponentRef = new GameObjectComponentRef
                                                 {
                                                     id = "scatter",
                                                     compref = brush,
                                                     resourcePack =
                                                         ResourcePack,
                                                     skin =
                                                         brush,
                                                     type =
                                                         "object"
                                                 };
                var def = this._gameComponentRepo.GetEntry(brush);
                gameObject = this._objectFactory.BuildObject(
                    this.gameObject, 
                    false, 
                    def, 
                    gameObjectComponentRef, 
                    cell);
                isNew = true;
                this._newGameObjects++;
            }
            else
            {
                gameObject = this._unusedGameObjectsByBrush[brush][0];
                this._unusedGameObjectsByBrush[brush].RemoveAt(0);
                gameObject.SetActive(true);
                // Reused objects are placed directly at the cell, with the cell's Y mapped to
                // negative local Z. New objects instead receive the cell through BuildObject.
                gameObject.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);
                isNew = false;
            }

            if (!this._usedGameObjectsByBrush.ContainsKey(brush))
            {
                this._usedGameObjectsByBrush.Add(
                    brush, 
                    new List<GameObject>());
            }

            this._usedGameObjectsByBrush[brush].Add(gameObject);

            // Returns true only for a freshly built object, which is what RecreateVisuals counts
            // toward its per-frame budget.
            return isNew;
        }

        /// <summary>
        /// Yields ring "depth": one column at X - depth - 1 and one at X + Width + depth, each
        /// spanning rows Y - depth - 1 through Y + Height - EntranceBorder - 1, then row Y - depth
        /// - 1 between those columns. For X = Y = Width = Height = 50 and depth 0, the columns are
        /// x = 49 and x = 100 for y = 49..94, and the row covers x = 50..99 at y = 49.
        /// </summary>
        private IEnumerable<Cell> IterateCells(int depth, Rectangle2D rectangle)
        {
            // left and right sides
            // include a few tiles below the playground but exclude the ones above
            for (var y = rectangle.Y - depth - 1; y < rectangle.Height + rectangle.Y - 0 - EntranceBorder; y++)
            {
                yield return Cell.GetCell(rectangle.X - (depth + 1), y);
                yield return Cell.GetCell(rectangle.X + rectangle.Width + depth, y);
            }

            // top side
            // omit the left and right side
            for (var x = rectangle.X - depth; x < rectangle.Width + rectangle.X + depth; x++)
            {
                yield return Cell.GetCell(x, rectangle.Y - (depth + 1));
            }
        }

        public void CreateVisualElement(GameObject gameObject, string resourcePack, bool flipped,
                                        VisualElementDefinition element, string spriteName)
        {
            // The new visual is marked static and parented under the given object. Sprites are
            // applied only for the image, movieclip and colored element types.
            var visual = new GameObject(spriteName) { isStatic = true };
            visual.transform.parent = gameObject.transform;
            var visualElementComponent = visual.AddComponent<VisualElementComponent>();
            visualElementComponent.Flipped = flipped;
            visualElementComponent.VisualElement = element;
            visualElementComponent.Refresh();
            // The editor-only component is added only when running inside the Unity editor.
            if (Application.isEditor)
            {
                var visualElementEditorComponent = visual.AddComponent<VisualElementEditorComponent>();
                visualElementEditorComponent.Subject = element;
            }

            if (element.type == "image" || element.type == "movieclip" || element.type == "colored")
            {
                this.TryToApplySprites(visual, spriteName, resourcePack);
            }
        }

        /// <summary>
        /// Park switches are ignored here. A new layout comes only from Update noticing changed
        /// cell bounds.
        /// </summary>
        protected override void OnParkSwitched(ParkSwitchedMessage obj)
        {
        }

        #region Nested type: Randomizer

        /// <summary>
        /// Turns ring depth into planting odds. For each level i, row i + 1 of _thicknesslevels
        /// gives weights at the positions listed in row 0, interpolated at position depth /
        /// (PaddingBorder - 1). Per depth, the level weights are normalised to sum to 1 and then
        /// scaled by an overall factor running from 0.3 to 0.9, so that factor is the chance a cell
        /// is planted at all. Level i takes its brush from _brushes[i].
        /// </summary>
        private class Randomizer
        {
            #region Public Constructors

            /// <summary>
            /// The order matters: the per-level arrays must exist before normalisation, and the
            /// overall factor must be applied after normalisation, or it would be divided back out.
            /// </summary>
            public Randomizer()
            {
                this.CalculateSumThicknessLevels();
                this.NormalizeThicknessLevels();
                this.ApplyOverallThicknessLevels();
            }

            #endregion Public Constructors

            #region Public Methods

            public void Reset()
            {
                // A fresh generator with the fixed seed restarts the same sequence.
                this._random = new Random(LevelPatternSeed);
            }

            public int ScatterThicknessToPlant(int depth)
            {
                // At depth 0 (position 0), the weights are 1, 0 and 0 with overall factor 0.3, so
                // r < 0.3 returns level 0 and anything else returns -1. At depth 19 (position 1),
                // the weights are 0, 0 and 1 with factor 0.9, so r < 0.9 returns level 2.
                var r = this._random.NextDouble();
                var sum = 0.0;
                for (int i = 0; i < this._finalThicknessLevels.Length; i++)
                {
                    if ((sum += this._finalThicknessLevels[i][depth]) > r)
                    {
                        return i;
                    }
                }
                return -1;
            }

            public string GetBrush(int depth)
            {
                // The argument is the level returned by ScatterThicknessToPlant and indexes
                // _brushes. The brush is picked uniformly from that level's list.
                return this._brushes[depth][this._random.Next(this._brushes[depth].Length)];
            }

            #endregion Public Methods

            #region Private Methods

            private void ApplyOverallThicknessLevels()
            {
                for (var depth = 0; depth < PaddingBorder; depth++)
                {
                    // Interpolates row 1 of _overallThicknessLevels over the positions in row 0.
                    // Depth 0 gives 0.3, depth 19 gives 0.9, and position 0.5 would give 0.6.
                    var overall = this.GetGradientLevel(
                        this._overallThicknessLevels[0],
                        this._overallThicknessLevels[1],
                        (float)depth / (PaddingBorder - 1));
                    foreach (var level in this._finalThicknessLevels)
                    {
                        level[depth] = level[depth] * overall;
                    }
                }
            }

            private void NormalizeThicknessLevels()
            {
                for (var depth = 0; depth < PaddingBorder; depth++)
                {
                    float sum = 0.0f;
                    foreach (var level in this._finalThicknessLevels)
                    {
                        sum += level[depth];
                    }

                    // After this step the levels at each depth sum to 1, so after scaling their
                    // total equals the overall factor.
                    foreach (var level in this._finalThicknessLevels)
                    {
                        level[depth] = level[depth] / sum;
                    }
                }
            }

            private void CalculateSumThicknessLevels()
            {
                // One array per level. Row 0 of _thicknesslevels holds positions rather than a
                // level, which is why there are Length - 1 levels, three here.
                this._finalThicknessLevels =
                    new float[this._thicknesslevels.Length - 1][];
                for (var i = 0; i < this._finalThicknessLevels.Length; i++)
                {
                    this._finalThicknessLevels[i] = this.CalculateSumThicknessLevels(i);
                }
            }

            private float[] CalculateSumThicknessLevels(int level)
            {
                var result = new float[PaddingBorder];
                for (var i = 0; i < PaddingBorder; ++i)
                {
                    // Entry i is the level's weight at position i / (PaddingBorder - 1), running
                    // from 0 for the innermost ring to 1 for the outermost.
                    result[i] = this.GetGradientLevel(
                        this._thicknesslevels[0],
                        this._thicknesslevels[level + 1],
                        (float)i / (PaddingBorder - 1));
                }
                return result;
            }

            /// <summary>
            /// Piecewise-linear lookup over ascending ords. A position at or beyond either end
            /// returns the first or last value.
            /// </summary>
            private float GetGradientLevel(float[] ords, float[] values, float ord)
            {
                var isGreater = true;
                var isLower = true;
                foreach (var t in ords)
                {
                    isGreater = isGreater && t >= ord;
                    isLower = isLower && t <= ord;
                }

                if (isLower)
                {
                    return values[values.Length - 1];
                }
                if (isGreater)
                {
                    return values[0];
                }

                var index = 0;
                // Finds the segment containing ord. For ord 0.5 with positions 0, 0.2, …, 1.0, it
                // stops at index 2 (0.4 to 0.6). Then firstFactor = 1 - 0.1 / 0.2 = 0.5, giving
                // the mean of values[2] and values[3].
                for (; ords[index] < ord && ords[index + 1] < ord; index++)
                {
                }

                var firstFactor = 1 - (ord - ords[index]) / (ords[index + 1] - ords[index]);
                var secondFactor = 1 - firstFactor;
                return (values[index]) * firstFactor + (values[index + 1]) * secondFactor;
            }

            #endregion Private Methods

            #region Private Fields

            private float[][] _finalThicknessLevels;

            /// <summary>
            /// Reset replaces this generator at the start of each run.
            /// </summary>
            private Random _random = new Random(LevelPatternSeed);

            #endregion Private Fields

            private readonly string[][] _brushes =
                {
                    new[]
                        {
                            "mushroom_1", "mushroom_2", "mushroom_3", "mushroom_4", "mushroom_5", "mushroom_6", "stone_1",
                            "stone_2",
                            "stone_3", "stone_4", "stone_5", "stone_6", "stone_7", "stone_8", "stone_9", "flower_1",
                            "flower_2",
                            "flower_3", "flower_4", "flower_5", "gras_1", "gras_2", "gras_3", "gras_4"
                        },
                    new[]
                        {
                            "branch_1", "branch_2", "branch_3", "branch_4", "branch_5", "branch_6"
                        },
                    new[]
                        {
                            "tree_1", "tree_2", "tree_3", "tree_4", "tree_5", "bush_1", "bush_2"
                        }
                };

            private readonly float[][] _thicknesslevels =
                {
                    // mushroom, stone, flower 
                    new[]
                        {
                            0.0f, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f
                        },

                    // branch
                    new[]
                        {
                            1f, 1f, 0.6f, 0.2f, 0f, 0f
                        },

                    // collection of trees
                    new[]
                        {
                            0.0f, 0.2f, 0.3f, 0.2f, 0.1f, 0f
                        },
                    new[]
                        {
                            0.0f, 0.1f, 0.2f, 0.3f, 0.6f, 1f
                        },
                };

            private readonly float[][] _overallThicknessLevels =
                {
                    new[]
                        {
                            0f, 1f / 2, 1f
                        },
                    new[]
                        {
                            .3f, .6f, .9f
                        }
                };
        }

        #endregion Nested type: Randomizer

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Inactive pooled objects per brush name, filled by StoreChildren and drained by
        /// AttachScatterObject.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> _unusedGameObjectsByBrush =
            new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Objects placed in the current layout, grouped by brush name.
        /// </summary>
        private Dictionary<string, List<GameObject>> _usedGameObjectsByBrush =
            new Dictionary<string, List<GameObject>>();

        private readonly Randomizer _randomizer = new Randomizer();

        private GameComponentRepository _gameComponentRepo;

        /// <summary>
        /// Rectangle of the most recently started run. IsInvalid compares the park data against it.
        /// </summary>
        private Rectangle2D _rectanglePlanted = new Rectangle2D(0, 0, 0, 0);

        private ObjectComponentFactory _objectFactory;

        private IInstanceManager _instanceManager;

        /// <summary>
        /// Generation number of the newest run.
        /// </summary>
        private int _recreateCount = 0;

        /// <summary>
        /// Number of objects built from scratch during the latest run, logged when it finishes.
        /// </summary>
        private int _newGameObjects = 0;

        private const string ResourcePack = "galsania.resources.images.park.statics.scatter";

        /// <summary>
        /// Number of rings planted around the rectangle, which is also the length of each level's
        /// weight array.
        /// </summary>
        private const int PaddingBorder = 20;

        /// <summary>
        /// Number of rows left out at the far end of each side column in IterateCells.
        /// </summary>
        private const int EntranceBorder = 5;

        private const int PlaceAtOnce = 100; // largest bush has 60 instances, large deviation possible

        /// <summary>
        /// Fixed seed, which makes layouts repeatable across runs.
        /// </summary>
        private const int LevelPatternSeed = 19;

        #endregion Private Fields
    }
}
