/*
 * Renders the ground as meshes split into square chunks of chunkSize cells, with one child object
 * per ground material and an optional ".border" child for that material's transition edges.
 * Message-bus handlers register ground entities, assign them to chunks and mark the affected
 * chunks dirty. TimedUpdate then calls ConditionallyRebuildGrounds, which fills each dirty chunk's
 * material and transition-group ids from the entities. It then computes a neighbour bitmask per
 * cell and builds or removes meshes through MeshBuilder. Each material name maps to one
 * GroundMaterialEntry, whose Material is cloned from an inspector template once its texture is in
 * the TextureRepository; rebuilding is suspended from Awake until a ParkMessage arrives, and again
 * on application de-initialization.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Application;
using System;
using GalsaNia.Core.Resources;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
public class GroundRenderComponent : MonoBehaviour, GalsaNia.Core.Application.IUpdatable
{   
    public Camera mainCamera;
        public Material GroundMaterial;
    public Material TransitionMaterial;
    /// <summary>
    /// Ties one ground material name to its numeric id, its transition group and the Material
    /// instances this component clones for it; both materials stay null until the matching texture
    /// is in the repository.
    /// </summary>
    private class GroundMaterialEntry
    {
        public Material material, transitionMaterial;
        public readonly int internalId, transitionGroupId;
        public readonly string transitionMaterialName, materialName;

        public GroundMaterialEntry(String materialName, String transitionMaterialName, int internalId, int transitionGroupId)
        {
            this.materialName = materialName;
            this.transitionMaterialName = transitionMaterialName;
            this.internalId = internalId;
            this.transitionGroupId = transitionGroupId;
        }
    }
    /// <summary>
    /// Holds one chunkSize-square block of cells: the entities covering it, per-cell material and
    /// transition-group ids, a neighbour bitmask per cell, and the GameObject whose children carry
    /// the meshes. Accessors take global cell coordinates and subtract chunkRect's minimum, so a
    /// coordinate outside the chunk throws IndexOutOfRangeException.
    /// </summary>
    public class GroundRenderChunk
    {
        public Rect chunkRect;
        public GameObject gameObject;
        public HashSet<GameEntity> entities;
        /// <summary>
        /// Indexed by local [x, y]. Id 0 marks a cell that no entity covered in the last
        /// RefreshMaterialIds, since the ids handed out start at 1.
        /// </summary>
        public int[,] materialIds;
        public int[,] transitionGroupIds;
        /// <summary>
        /// Per-cell bitmask from CalcTransition, stored as a jagged array unlike the two arrays
        /// above; 0 means no transition.
        /// </summary>
        int[][] transitionIds;
        public Dictionary<int, int> materialCount; //how often a material-id appears on each grounds
        bool _dirty;
        public bool visible = true;
        public GroundRenderChunk(int sizeX, int sizeY)
        {
            this.materialIds = new int[sizeX, sizeY];
            this.transitionGroupIds = new int[sizeX, sizeY];
            this.transitionIds = new int[sizeX][];
            for (int x = 0; x < sizeX; x++)
            {
                this.transitionIds[x] = new int[sizeY];
            }
        }
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
            }
        }
        /// <summary>
        /// Only valid after RefreshMaterialIds has created materialCount; before that the
        /// dictionary is null.
        /// </summary>
        public bool HasMaterial(int matId)
        {
            return materialCount.ContainsKey(matId) && materialCount[matId] > 0;
        }

        public void SetTransitionIdAt(int globalX, int globalY, int newValue)
        {
            int localX = globalX - (int)chunkRect.xMin;
            int localY = globalY - (int)chunkRect.yMin;
            transitionIds[localX][localY] = newValue;
        }

        public int GetTransitionIdAt(int globalX, int globalY)
        {
            int localX = globalX - (int)chunkRect.xMin;
            int localY = globalY - (int)chunkRect.yMin;
            return transitionIds[localX][localY];
        }

        internal int GetMaterialIdAt(int globalX, int globalY)
        {
            int localX = globalX - (int)chunkRect.xMin;
            int localY = globalY - (int)chunkRect.yMin;
            return materialIds[localX, localY];
        }

        internal int GetTransitionGroupIdAt(int globalX, int globalY)
        {
            int localX = globalX - (int)chunkRect.xMin;
            int localY = globalY - (int)chunkRect.yMin;
            return transitionGroupIds[localX, localY];
        }

        /// <summary>
        /// Counts cells of the given material that have a nonzero transition bitmask; the result
        /// goes to CreateGroundBorderMesh. The loops run over chunkRect's width and height, which
        /// equal chunkSize for chunks made by CreateGroundRenderChunk.
        /// </summary>
        internal int GetTransitionIdCount(int materialId)
        {
            int count = 0;
            for (int x = 0; x < chunkRect.width; x++)
            {
                for (int y = 0; y < chunkRect.height; y++)
                {
                    if (transitionIds[x][y] > 0 && materialIds[x, y] == materialId)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Side length of every chunk in cells. Chunks are sized from it when created and
    /// RefreshTransitions loops over it, so it must not change while chunks exist.
    /// </summary>
    public int chunkSize = 20;
    private IResourceManager _resourceManager;
    TextureRepository _textureRepo;
    IMessageBus _eventBus;
    MeshBuilder _meshBuilder;
    /// <summary>
    /// Keyed by material name, which also names the mesh child of that material in every chunk.
    /// </summary>
    Dictionary<string, GroundMaterialEntry> _materials;
    /// <summary>
    /// Outer key is a chunk's xMin, inner key its yMin, both multiples of chunkSize.
    /// </summary>
    Dictionary<int, Dictionary<int, GroundRenderChunk>> _chunksByYbyX;
    /// <summary>
    /// Keeps ConditionallyRebuildGrounds from being entered again while a rebuild is running.
    /// </summary>
    bool _rebuildingGrounds = false;
    /// <summary>
    /// Entities with a GroundModule that are not on the "Ground" renderer layer. They are not
    /// stored in chunk entity sets; RefreshMaterialIds matches them to chunks by bounds overlap on
    /// every rebuild.
    /// </summary>
    List<GameEntity> _groundEntities = new List<GameEntity>();
    bool _suspended = false;
    /// <summary>
    /// Static, so ids keep growing across parks and instances; starting at 1 keeps 0 free as the
    /// value of a cleared cell.
    /// </summary>
    private static int materialIdCounter = 1;

    /// <summary>
    /// Resolves services and subscribes every handler. Rebuilding starts suspended, so entities
    /// added early only mark chunks dirty until OnParkMessage clears _suspended.
    /// </summary>
    private void Awake()
    {
        _textureRepo = ServiceLocator.Instance.GetService<TextureRepository>();
        _resourceManager = ServiceLocator.Instance.GetService<IResourceManager>();
        _eventBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _eventBus.Subscribe((Action<EntitiesAddedMessage>)OnEntityAdded);
        _eventBus.Subscribe((Action<EntityMovedMessage>)OnEntityMoved);
        _eventBus.Subscribe((Action<EntityFlippedMessage>)OnEntityFlipped);
        _eventBus.Subscribe((Action<EntitiesRemovedMessage>)OnEntityRemoved);
        _eventBus.Subscribe((Action<EntityDeformedMessage>)OnEntityDeformed);
        _eventBus.Subscribe((Action<ResourceMessage>)OnResourceMessage);
        _eventBus.Subscribe((Action<ParkSwitchedMessage>)OnParkSwitched);
        _eventBus.Subscribe((Action<ParkMessage>)OnParkMessage);
        _eventBus.Subscribe((Action<DeInitializeApplicationMessage>)OnDeInitializeMessage);
        SetUpdater(ServiceLocator.Instance.GetService<IUpdater>());

        _meshBuilder = new MeshBuilder();
        _materials = new Dictionary<string, GroundMaterialEntry>();
        _chunksByYbyX = new Dictionary<int, Dictionary<int, GroundRenderChunk>>();
        _suspended = true;
    }

    /// <summary>
    /// Any ParkMessage resumes rebuilding.
    /// </summary>
    private void OnParkMessage(ParkMessage message)
    {
        _suspended = false;
    }

    /// <summary>
    /// Suspends first, so no timed rebuild runs on half-destroyed chunks. For each chunk it
    /// destroys the mesh assets, then the material children, then the chunk object, and removes the
    /// dictionary entries; _materials and their Material instances are kept.
    /// </summary>
    private void OnDeInitializeMessage(DeInitializeApplicationMessage message)
    {
        _suspended = true;
        _groundEntities.Clear();
        foreach (var keyX in _chunksByYbyX.Keys.ToArray())
        {
            foreach (var keyY in _chunksByYbyX[keyX].Keys.ToArray())
            {
                // GetMaterialGo is lazy, so each of the two loops below walks the chunk's children
                // again. Unity delays Destroy until the end of the frame, so the second walk still
                // finds the same children.
                IEnumerable<GameObject> materialGoResults = GetMaterialGo(_chunksByYbyX[keyX][keyY].gameObject.transform, null, false);
                foreach (var each in materialGoResults.Select(each => each.GetComponent<MeshFilter>()))
                {
                    Mesh toRemove = each.sharedMesh;
                    each.sharedMesh = null;
                    if(toRemove != null)
                    {
                        Destroy(toRemove);
                    }
                }
                foreach(var each in materialGoResults)
                {
                    Destroy(each);
                }
                Destroy(_chunksByYbyX[keyX][keyY].gameObject);
                _chunksByYbyX[keyX].Remove(keyY);
            }
            _chunksByYbyX.Remove(keyX);
        }
        // Destroyed chunk objects stay in the hierarchy until the frame ends; detaching them
        // empties this transform's child list at once.
        gameObject.transform.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Replaces the whole ground with that of the new park. All entities are removed and all chunks
    /// and their meshes destroyed; then every entity of the new park's EntityManager is added,
    /// which creates and dirties the chunks the next rebuild fills.
    /// </summary>
    void OnParkSwitched(ParkSwitchedMessage obj)
    {
        // RemoveEntity marks cells dirty and may create chunks, so this runs before the teardown
        // below discards every chunk.
        foreach (var each in _groundEntities.ToArray())
        {
            RemoveEntity(each);
        }
        foreach (var keyX in _chunksByYbyX.Keys.ToArray())
        {
            foreach (var keyY in _chunksByYbyX[keyX].Keys.ToArray())
            {
                IEnumerable<GameObject> materialGoResults = GetMaterialGo(_chunksByYbyX[keyX][keyY].gameObject.transform, null, false);
                foreach (var each in materialGoResults.Select(each => each.GetComponent<MeshFilter>()))
                {
                    Mesh toRemove = each.sharedMesh;
                    each.sharedMesh = null;
                    if(toRemove != null)
                    {
                        Destroy(toRemove);
                    }
                }
                foreach(var each in materialGoResults)
                {
                    Destroy(each);
                }
                Destroy(_chunksByYbyX[keyX][keyY].gameObject);
                _chunksByYbyX[keyX].Remove(keyY);
            }
            _chunksByYbyX.Remove(keyX);
        }
        gameObject.transform.DetachChildren();

        ConditionallyRebuildGrounds();

        foreach (var each in obj.New.EntityManager.GetEntities())
        {
            AddGameEntity(each, true);
        }

        Resources.UnloadUnusedAssets();
        ConditionallyRebuildGrounds();
    }

    /// <summary>
    /// Rounds the coordinates down to the chunk origin, negatives included. With chunkSize 20, x =
    /// 45 gives 45 - 5 = 40. For x = -3: -3 % 20 = -3, then (-3 + 20) % 20 = 17, so -3 - 17 = -20.
    /// With create false a missing chunk yields null; otherwise one is created.
    /// </summary>
    private GroundRenderChunk GetChunkFor(int x, int y, bool create = true)
    {
        x = x - (((x % chunkSize) + chunkSize) % chunkSize);
        y = y - (((y % chunkSize) + chunkSize) % chunkSize);
        if (!_chunksByYbyX.ContainsKey(x) || !_chunksByYbyX[x].ContainsKey(y))
        {
            if (!create)
            {
                return null;
            }
            CreateGroundRenderChunk(new Rect(x, y, chunkSize, chunkSize));
        }
        return _chunksByYbyX[x][y];
    }

    /// <summary>
    /// Places the chunk object at (xMin, 0, -yMin) under this transform, so cell y grows along
    /// negative world z. A chunk already stored at the same origin is overwritten in the inner
    /// dictionary.
    /// </summary>
    private void CreateGroundRenderChunk(Rect rect)
    {
        bool visible = true;
        int xMin = (int)rect.xMin;
        int yMin = (int)rect.yMin;
        GameObject chunkGo = new GameObject(xMin + "_" + yMin);
        chunkGo.transform.parent = transform;
        chunkGo.transform.localPosition = new Vector3(rect.xMin, 0, -rect.yMin);
        chunkGo.isStatic = true;
        chunkGo.SetActive(visible);
        if (!_chunksByYbyX.ContainsKey(xMin))
        {
            _chunksByYbyX.Add(xMin, new Dictionary<int, GroundRenderChunk>());
        }
        _chunksByYbyX[xMin][yMin] = new GroundRenderChunk(chunkSize, chunkSize)
        {
            gameObject = chunkGo,
            chunkRect = rect,
            entities = new HashSet<GameEntity>(),
            visible = visible
        };
    }

    /// <summary>
    /// Yields every child whose name equals materialName, or every child when materialName is null.
    /// Only when generate is set and nothing matched does it create a child with a MeshFilter and
    /// MeshRenderer at the parent's origin. As an iterator it does nothing until enumerated, and
    /// each enumeration repeats the walk.
    /// </summary>
    private IEnumerable<GameObject> GetMaterialGo(Transform parent, String materialName, bool generate)
    {
        bool returned = false;
        foreach (Transform child in parent)
        {
            if (materialName == null || child.gameObject.name == materialName)
            {
                yield return child.gameObject;
                returned = true;
            }
        }
        if (generate && !returned)
        {
            GameObject go = new GameObject(materialName);
            go.isStatic = true;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            yield return go;
        }
    }

    void OnEntityAdded(EntitiesAddedMessage message)
    {
        foreach (var entity in message.Entities)
        {
            AddGameEntity(entity, true);
        }
    }

    /// <summary>
    /// Only entities kept in _groundEntities are handled. Both old and new cells are marked, so the
    /// vacated area is redrawn too.
    /// </summary>
    void OnEntityMoved(EntityMovedMessage message)
    {
        if (_groundEntities.Contains(message.Entity))
        {
            SetDirty(message.OldOccupiedCells.Concat(message.Entity.Spatial.OccupiedCells));
        }
    }

    /// <summary>
    /// Marks the chunk of each cell and the chunks of its four diagonal neighbours, creating any
    /// that are missing. With chunkSize of 2 or more, one of y - 1 and y + 1 always shares a chunk
    /// row with y. The four diagonal probes therefore reach the chunk of each of the eight
    /// neighbours whose bitmask may change.
    /// </summary>
    void SetDirty(IEnumerable<Cell> cells)
    {
        foreach (var cell in cells)
        {
            GetChunkFor(cell).Dirty = true; //for safety cause reveal-transition
            GetChunkFor(cell.X - 1, cell.Y + 1).Dirty = true;
            GetChunkFor(cell.X + 1, cell.Y + 1).Dirty = true;
            GetChunkFor(cell.X + 1, cell.Y - 1).Dirty = true;
            GetChunkFor(cell.X - 1, cell.Y - 1).Dirty = true;
        }
    }

    /// <summary>
    /// Activates or deactivates the chunk object only when the stored flag differs.
    /// </summary>
    void SetChunkVisiblity(GroundRenderChunk chunk, bool visiblity)
    {
        if (chunk.visible != visiblity)
        {
            chunk.visible = visiblity;
            chunk.gameObject.SetActive(visiblity);
        }
    }

    GroundRenderChunk GetChunkFor(Cell cell)
    {
        return GetChunkFor(cell.X, cell.Y);
    }

    void OnEntityFlipped(EntityFlippedMessage message)
    {
        if (_groundEntities.Contains(message.Entity))
        {
            SetDirty(message.OldOccupiedCells.Concat(message.Entity.Spatial.OccupiedCells));
        }
    }

    void OnEntityDeformed(EntityDeformedMessage obj)
    {
        if (_groundEntities.Contains(obj.Entity))
        {
            SetDirty(obj.OldOccupiedCells.Concat(obj.Entity.Spatial.OccupiedCells));
        }
    }

    void OnEntityRemoved(EntitiesRemovedMessage message)
    {
        foreach (var entity in message.Entities)
        {
            RemoveEntity(entity);
        }
    }

    /// <summary>
    /// Marks the entity's cells dirty and drops it from _groundEntities. It then removes the entity
    /// from the set of every chunk it covers, marking again each cell where it was found;
    /// GetChunkFor creates a chunk for any cell that has none.
    /// </summary>
    private void RemoveEntity(GameEntity gameEntity)
    {
        if (_groundEntities.Contains(gameEntity))
        {
            if (gameEntity.Spatial != null)
            {
                SetDirty(gameEntity.Spatial.OccupiedCells);
            }
            _groundEntities.Remove(gameEntity);
        }
        if(gameEntity.Spatial != null)
        {
            foreach (var cell in gameEntity.Spatial.OccupiedCells)
            {
                if (GetChunkFor(cell.X, cell.Y).entities.Remove(gameEntity))
                {
                    SetDirty(new[] { cell });
                }
            }
        }
    }

    /// <summary>
    /// A name can match both the ground and the transition material of one entry; each match
    /// rebuilds its own Material.
    /// </summary>
    void OnResourceMessage(ResourceMessage message)
    {
        foreach (var groundMat in _materials.Values)
        {
            if (groundMat.materialName == message.SpriteName)
            {
                UpdateGroundMaterial(groundMat);
            }
            if (groundMat.transitionMaterialName == message.SpriteName)
            {
                UpdateTransitionMaterial(groundMat);
            }
        }
    }



    /// <summary>
    /// Destroys the previous clone and makes a fresh clone of the GroundMaterial template, textured
    /// with the first texture of the repository entry. All chunks are marked dirty so the next
    /// rebuild runs over them.
    /// </summary>
    private void UpdateGroundMaterial(GroundMaterialEntry groundMat)
    {
        if (groundMat.material != null)
        {
            Destroy(groundMat.material);
        }
        groundMat.material = (Material)Instantiate(GroundMaterial);
        groundMat.material.mainTexture = _textureRepo.GetEntry(groundMat.materialName).Textures[0];
        SetAllGroundsDirty();
    }

    /// <summary>
    /// Returns when no TransitionMaterial template is assigned; entries then keep a null
    /// transitionMaterial and the rebuild makes no border meshes.
    /// </summary>
    private void UpdateTransitionMaterial(GroundMaterialEntry groundMat)
    {
        if (TransitionMaterial == null)
        {
            return;
        }
        if (groundMat.transitionMaterial != null)
        {
            Destroy(groundMat.transitionMaterial);
        }
        groundMat.transitionMaterial = (Material)Instantiate(TransitionMaterial);
        groundMat.transitionMaterial.mainTexture = _textureRepo.GetEntry(groundMat.transitionMaterialName).Textures[0];
        SetAllGroundsDirty();
    }

    private void SetAllGroundsDirty()
    {
        foreach (var each in _chunksByYbyX.Values.SelectMany(each => each.Values))
        {
            each.Dirty = true;
        }
    }

    public void SetUpdater(IUpdater updater)
    {
        updater.AddUpdatable(this);
    }

    /// <summary>
    /// Called by the updater each tick; the rebuild returns at once while suspended or already
    /// running.
    /// </summary>
    public bool TimedUpdate(float dtime)
    {
        ConditionallyRebuildGrounds();
        return true;
    }

    /// <summary>
    /// Intersects the camera ray through a viewport point with the plane y = 0 at distance
    /// -origin.y / direction.y. An origin at y 10 with direction y -0.5 gives 20 units along the
    /// ray.
    /// </summary>
    Vector3 GetCurrentWorldViewPosition(Vector3 viewportPoint)
    {
        Ray ray = mainCamera.ViewportPointToRay(viewportPoint);
        float hit = -ray.origin.y / ray.direction.y;
        return ray.GetPoint(hit);
    }



    /// <summary>
    /// Runs three passes over the chunks that are dirty at the start. Material ids are refreshed
    /// for all of them before any transitions, because CalcTransition reads the transition groups
    /// of neighbour cells that may lie in another dirty chunk. Meshes come last because they read
    /// both results.
    /// </summary>
    private void ConditionallyRebuildGrounds()
    {
        if (_rebuildingGrounds || _suspended)
        {
            return;
        }
        _rebuildingGrounds = true;
        try
        {
            GroundRenderChunk[] dirtyChunks = _chunksByYbyX.Values.SelectMany(each => each.Values).Where(each => each.Dirty).ToArray();
            foreach (var dirty in dirtyChunks)
            {
                RefreshMaterialIds(dirty);
            }
            foreach (var dirty in dirtyChunks)
            {
                RefreshTransitions(dirty);
            }
            foreach (var dirty in dirtyChunks)
            {
                GameObject chunkGo = dirty.gameObject;
                // A material whose Material is not built yet is skipped, so its cells stay undrawn
                // until a texture arrives and SetAllGroundsDirty starts another pass.
                foreach (var sprite in _materials.Keys)
                {
                    var groundMat = _materials[sprite];
                    if (groundMat.material != null)
                    {
                        if (dirty.HasMaterial(groundMat.internalId))
                        {
                            // Reuses the child named after the material or creates it; the shared
                            // material is assigned only to a renderer that has none.
                            GameObject materialGo = GetMaterialGo(chunkGo.transform, sprite, true).First();
                            MeshRenderer renderer = materialGo.GetComponent<MeshRenderer>();
                            if (renderer.sharedMaterial == null)
                            {
                                renderer.sharedMaterial = groundMat.material;
                            }
                            // The mesh gets the chunk origin and size, the chunk itself for its id
                            // arrays, and the cell count recorded for this material.
                            SetMeshSavely(materialGo, _meshBuilder.CreateGroundMesh((int)dirty.chunkRect.xMin, (int)dirty.chunkRect.yMin, (int)dirty.chunkRect.width, (int)dirty.chunkRect.height, dirty, groundMat.internalId, dirty.materialCount[groundMat.internalId]));
                            int transitionMatCount = dirty.GetTransitionIdCount(groundMat.internalId);
                            if (groundMat.transitionMaterial != null)
                            {
                                GameObject materialBorderGo = GetMaterialGo(chunkGo.transform, sprite + ".border", true).First();
                                // Lifts the border mesh 0.01 above the chunk's ground mesh so the
                                // two don't share one plane.
                                materialBorderGo.transform.localPosition = new Vector3(0, 0.01f, 0);
                                MeshRenderer borderRenderer = materialBorderGo.GetComponent<MeshRenderer>();
                                if (borderRenderer.sharedMaterial == null)
                                {
                                    borderRenderer.sharedMaterial = groundMat.transitionMaterial;
                                }
                                SetMeshSavely(materialBorderGo, _meshBuilder.CreateGroundBorderMesh((int)dirty.chunkRect.xMin, (int)dirty.chunkRect.yMin, (int)dirty.chunkRect.width, (int)dirty.chunkRect.height, dirty, groundMat.internalId, transitionMatCount));
                            }
                        }
                        else
                        {
                            // The chunk no longer holds this material, so its mesh and border
                            // children are destroyed along with their meshes.
                            GameObject materialGo = GetMaterialGo(chunkGo.transform, sprite, false).FirstOrDefault();
                            if (materialGo != null)
                            {
                                SetMeshSavely(materialGo, null);
                                Destroy(materialGo);
                            }
                            GameObject transitionGo = GetMaterialGo(chunkGo.transform, sprite + ".border", false).FirstOrDefault();
                            if (transitionGo != null )
                            {
                                SetMeshSavely(transitionGo, null);
                                Destroy(transitionGo);
                            }
                        }
                    }
                    // Reset once per material entry; with no entries in _materials the chunk stays
                    // dirty and is picked up again next tick.
                    dirty.Dirty = false;
                }
            }
        }
        catch (Exception e)
        {
            // Outside the editor, any exception other than NullReferenceException is swallowed,
            // and chunks not yet reached keep their Dirty flag. finally always clears the guard so
            // the next tick can rebuild.
            if (Application.isEditor || e is NullReferenceException)
            {
                throw e;
            }
        }
        finally
        {
            _rebuildingGrounds = false;
        }
    }

    /// <summary>
    /// Destroys the mesh the filter currently holds before assigning the new one, treating each
    /// filter's mesh as owned by this component. Passing null just frees the old mesh.
    /// </summary>
    private void SetMeshSavely(GameObject materialGo, Mesh newMesh)
    {
        MeshFilter materialGoMeshFilter = materialGo.GetComponent<MeshFilter>();
        if (materialGoMeshFilter.sharedMesh != null)
        {
            Mesh toRemove = materialGoMeshFilter.sharedMesh;
            materialGoMeshFilter.sharedMesh = null;
            if(toRemove != null)
            {
                Destroy(toRemove);
            }
        }
        materialGoMeshFilter.sharedMesh = newMesh;
    }

    /// <summary>
    /// Requires a "grounds.base" entry in _materials, otherwise the indexer throws. Every cell of
    /// another material gets the CalcTransition bitmask for its own transition group.
    /// </summary>
    private void RefreshTransitions(GroundRenderChunk chunk)
    {
        int baseMaterialId = _materials["grounds.base"].internalId;
        for (int x = 0; x < chunkSize; x++)
        {
            for (int y = 0; y < chunkSize; y++)
            {
                int globalX = (int)chunk.chunkRect.xMin + x;
                int globalY = (int)chunk.chunkRect.yMin + y;
                if (chunk.GetMaterialIdAt(globalX, globalY) != baseMaterialId)
                {
                    int transitionId = CalcTransition(globalX, globalY, chunk.GetTransitionGroupIdAt(globalX, globalY));
                    chunk.SetTransitionIdAt(globalX, globalY, transitionId);
                }
                else
                {
                    chunk.SetTransitionIdAt(globalX, globalY, 0); //base cells can never be morphed and never have a transition
                }
            }
        }
    }

    /// <summary>
    /// Returns defaultValue for cells in chunks that don't exist, without creating them.
    /// </summary>
    private int GetGroundIdAt(int globalX, int globalY, int defaultValue)
    {
        GroundRenderChunk chunk = GetChunkFor(globalX, globalY, false);
        if (chunk != null)
        {
            return chunk.GetMaterialIdAt(globalX, globalY);
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// CalcTransition passes the cell's own group as the default, so a missing chunk never counts
    /// as a differing neighbour.
    /// </summary>
    private int GetTransitionGroupAt(int globalX, int globalY, int defaultValue)
    {
        GroundRenderChunk chunk = GetChunkFor(globalX, globalY, false);
        if (chunk != null)
        {
            return chunk.GetTransitionGroupIdAt(globalX, globalY);
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Builds a bitmask of neighbours in another transition group: left 1, y - 1 2, right 4, y + 1
    /// 8. Diagonals are checked only when no edge neighbour differs: (x-1, y-1) 16, (x+1, y-1) 32,
    /// (x+1, y+1) 64, (x-1, y+1) 128. Differing neighbours on the left and at y + 1 give 1 + 8 = 9;
    /// a cell whose only differing neighbour is at (x+1, y+1) gives 64.
    /// </summary>
    private int CalcTransition(int x, int y, int transitionGroupId)
    {
        int value = 0;
        if (GetTransitionGroupAt(x - 1, y, transitionGroupId) != transitionGroupId)
        {
            value += 1;
        }
        if (GetTransitionGroupAt(x, y - 1, transitionGroupId) != transitionGroupId)
        {
            value += 2;
        }
        if (GetTransitionGroupAt(x + 1, y, transitionGroupId) != transitionGroupId)
        {
            value += 4;
        }
        if (GetTransitionGroupAt(x, y + 1, transitionGroupId) != transitionGroupId)
        {
            value += 8;
        }
        if (value == 0)
        {
            //Corner Value Parts
            if (GetTransitionGroupAt(x - 1, y - 1, transitionGroupId) != transitionGroupId)
            {
                value += 16;
            }
            if (GetTransitionGroupAt(x + 1, y - 1, transitionGroupId) != transitionGroupId)
            {
                value += 32;
            }
            if (GetTransitionGroupAt(x + 1, y + 1, transitionGroupId) != transitionGroupId)
            {
                value += 64;
            }
            if (GetTransitionGroupAt(x - 1, y + 1, transitionGroupId) != transitionGroupId)
            {
                value += 128;
            }
        }
        return value;
    }

    /// <summary>
    /// Rebuilds the chunk's id arrays and materialCount from scratch. Entities from the chunk's own
    /// set are written first, then _groundEntities whose bounds overlap the chunk, so the latter
    /// win on shared cells. Each write adds one to a count, so a cell written twice counts for both
    /// materials.
    /// </summary>
    void RefreshMaterialIds(GroundRenderChunk chunk)
    {
        // The arrays are cleared here, so cells no entity covers anymore fall back to id 0.
        if (chunk.materialIds == null)
        {
            chunk.materialIds = new int[chunkSize, chunkSize];
        }
        Array.Clear(chunk.materialIds, 0, chunk.materialIds.Length);
        Array.Clear(chunk.transitionGroupIds, 0, chunk.transitionGroupIds.Length);
        if (chunk.materialCount == null)
        {
            chunk.materialCount = new Dictionary<int, int>();
        }
        chunk.materialCount.Clear();
        foreach (var ge in chunk.entities)
        {
            var renderer = ge.Renderer;
            string textureResourceName = renderer.SpriteName;
            // The renderer's sprite name must already be a key in _materials.
            int matId = _materials[textureResourceName].internalId;
            int transitionGroupId = _materials[textureResourceName].transitionGroupId;
            var occupiedCells = ge.Spatial.OccupiedCells;
            foreach (var cell in occupiedCells)
            {
                // An entity can span several chunks; only its cells inside this chunk are written.
                if (chunk.chunkRect.Contains(new Vector2(cell.X, cell.Y)))
                {
                    SetMaterialId(chunk, matId, transitionGroupId, cell);
                }
            }
        }

        foreach (GameEntity each in _groundEntities)
        {
            // Bounds give the occupied cells' rectangle; the exact cells are still checked one by
            // one below.
            if (chunk.chunkRect.Overlaps(new Rect(each.Spatial.OccupiedCells.Bounds.X, each.Spatial.OccupiedCells.Bounds.Y, each.Spatial.OccupiedCells.Bounds.Width, each.Spatial.OccupiedCells.Bounds.Height)))
            {
                GroundModule groundModule = each.GetModules<GroundModule>().First();
                String materialName = groundModule.MaterialName;
                String transitionMaterialName = groundModule.TransitionMaterialName;
                // Registers the material on first sight, which may create its Material and mark
                // all chunks dirty while this rebuild runs.
                EnsureGroundMaterialEntry(materialName, transitionMaterialName);

                int matId = _materials[materialName].internalId;
                int transitionGroupId = _materials[materialName].transitionGroupId;
                IEnumerable<Cell> occupiedCells = each.Spatial.OccupiedCells;
                foreach (var cell in occupiedCells)
                {
                    if (chunk.chunkRect.Contains(new Vector2(cell.X, cell.Y)))
                    {
                        SetMaterialId(chunk, matId, transitionGroupId, cell);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts a global cell to chunk-local indices; the caller must already have checked that the
    /// cell lies inside chunkRect.
    /// </summary>
    private void SetMaterialId(GroundRenderChunk chunk, int matId, int transitionGroupId, Cell cell)
    {
        int x = cell.X - (int)chunk.chunkRect.xMin;
        int y = cell.Y - (int)chunk.chunkRect.yMin;
        chunk.materialIds[x, y] = matId;
        chunk.transitionGroupIds[x, y] = transitionGroupId;
        //track number of materials
        if (chunk.materialCount.ContainsKey(matId))
        {
            chunk.materialCount[matId]++;
        }
        else
        {
            chunk.materialCount[matId] = 1;
        }
    }

    /// <summary>
    /// Entities on the "Ground" renderer layer go into the set of every chunk they cover and need a
    /// GroundModule for their material names. Other entities with a GroundModule go to
    /// _groundEntities. Any other entity is ignored without marking anything dirty.
    /// </summary>
    private void AddGameEntity(GameEntity ge, bool tryLoad = true)
    {
        if (ge.Renderer != null && ge.Renderer.Layer == "Ground")
        {
            var groundModule = ge.GetModule<GroundModule>();

            IEnumerable<Cell> occupiedCells = ge.Spatial.OccupiedCells;
            foreach (var cell in occupiedCells)
            {
                GetChunkFor(cell.X, cell.Y).entities.Add(ge);
            }
            EnsureGroundMaterialEntry(groundModule.MaterialName, groundModule.TransitionMaterialName);
        }
        else if (ge.GetModule<GroundModule>() != null)
        {
            _groundEntities.Add(ge);
        }
        else
        {
            return;
        }
        SetDirty(ge.Spatial.OccupiedCells);
    }

    /// <summary>
    /// Creates an entry only once per texture name, so later calls with a different transition name
    /// don't change it. Each material is built at once if its texture is in the repository;
    /// otherwise a load is requested, and OnResourceMessage builds it when a message names that
    /// sprite.
    /// </summary>
    private void EnsureGroundMaterialEntry(String textureResourceName, String transitionResourceName)
    {
        if (!_materials.ContainsKey(textureResourceName))
        {
            _materials[textureResourceName] = new GroundMaterialEntry(textureResourceName, transitionResourceName, materialIdCounter++, GetTransitionGroupId(textureResourceName));
            if (_textureRepo.Contains(textureResourceName))
            {
                UpdateGroundMaterial(_materials[textureResourceName]);
            }
            else
            {
                _resourceManager.LoadResource(textureResourceName);
            }
            if (_textureRepo.Contains(transitionResourceName))
            {
                UpdateTransitionMaterial(_materials[textureResourceName]);
            }
            else
            {
                _resourceManager.LoadResource(transitionResourceName);
            }
        }
    }

    /// <summary>
    /// Maps the base ground to group 0, any other name containing "grounds." to 1, and everything
    /// else to 2. CalcTransition compares groups rather than material ids, so two different
    /// materials of one group show no transition between them.
    /// </summary>
    private int GetTransitionGroupId(string textureName)
    {
        if (textureName == "grounds.base")
        {
            return 0;
        }
        if (textureName.Contains("grounds."))
        {
            return 1;
        }
        return 2;
    }
}
