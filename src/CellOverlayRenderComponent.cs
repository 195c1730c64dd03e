/*
 * Draws flat square overlays on the grid for valid and invalid cells, plus four pulsing arrows
 * around a cell selection, all driven by message-bus messages. Awake builds one shared unit-square
 * mesh, then the four arrows that use it, then subscribes the three handlers. Each handler first
 * hides what the previous message showed and then shows the new cells, so an empty message only
 * clears. Cell quads are pooled: showing moves objects from an unused list to a used list, and
 * creates new ones only when the pool is short. Clearing moves them back and deactivates them.
 * Update animates the arrows only while ShowMoveArrows has set _showArrows, and a cell (X, Y) is
 * placed at local (X, 0, -Y).
 */
using GalsaNia.Core.Messages;
using System;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Game;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.Scripts;

public class CellOverlayRenderComponent : MonoBehaviour
{
    /// <summary>
    /// Time.time is divided by this inside an absolute sine, so each arrow completes one outward
    /// pulse every π × 0.25 ≈ 0.785 s.
    /// </summary>
    private const double ArrowPeriod = 0.25;
    /// <summary>
    /// Base pulse distance in local units, multiplied by the arrow scale in Update.
    /// </summary>
    private const float ArrowMagnitude = 0.1f;
    /// <summary>
    /// Upper bound for _arrowScale; a 6×6 selection still gets scale 4.
    /// </summary>
    private const float MaxArrowScale = 4;

    public Material InvalidCellMaterial;
    public Material ValidCellMaterial;

    public Material ArrowNe;
    public Material ArrowSe;
    public Material ArrowSw;
    public Material ArrowNw;

    /// <summary>
    /// A single mesh instance is shared by every cell quad and every arrow.
    /// </summary>
    private Mesh _oneSquareMesh;

    /// <summary>
    /// Pools: each cell object created by AddNewUnused*Cell sits in exactly one of the unused or
    /// used list of its kind.
    /// </summary>
    private List<GameObject> _unusedInvalidCells;
    private List<GameObject> _unusedValidCells;
    private List<GameObject> _usedInvalidCells;
    private List<GameObject> _usedValidCells;

    /// <summary>
    /// Index order 0..3 = +X, +Y, -X, -Y, matching the ArrowPosX..ArrowNegY accessors.
    /// </summary>
    private GameObject[] _arrows;
    /// <summary>
    /// Gates Update; set by ShowMoveArrows and cleared by HideMoveArrows.
    /// </summary>
    private bool _showArrows;

    /// <summary>
    /// The mesh must exist before CreateArrows, which hands _oneSquareMesh to each arrow.
    /// </summary>
    public void Awake()
    {
        _unusedInvalidCells = new List<GameObject>();
        _usedInvalidCells = new List<GameObject>();

        _unusedValidCells = new List<GameObject>();
        _usedValidCells = new List<GameObject>();

        CreateSquareMesh();

        CreateArrows();


        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowInvalidCellsMessage>(OnShowInvalidCells);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowValidCellsMessage>(OnShowValidCells);

        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowMoveArrowsMessage>(OnShowMoveArrows);
    }

    /// <summary>
    /// Rest positions of the four arrows, computed in ShowMoveArrows; Update offsets each from its
    /// rest point.
    /// </summary>
    private Vector3 negX0;
    private Vector3 posX0;
    private Vector3 negY0;
    private Vector3 posY0;
    /// <summary>
    /// Smaller of the selection's width and height in cells, capped at MaxArrowScale; also the
    /// uniform local scale of every arrow.
    /// </summary>
    private float _arrowScale;

    public void Update()
    {
        if (!_showArrows)
            return;

        // At scale 1 the factor 5 enlarges the pulse: the peak is 5 × 1 × 0.1 = 0.5, while scale 3
        // peaks at 3 × 0.1 = 0.3.
        var magnitude = (float)((Math.Abs(_arrowScale-1) <= float.Epsilon ? 5 : 1) * _arrowScale * ArrowMagnitude * Math.Abs(Math.Sin(Time.time / ArrowPeriod)));

        // NegX slides left and PosX right; grid Y maps to -z, so NegY on the low-Y side moves
        // toward +z and PosY toward -z, and each arrow pulses away from the selection.
        ArrowNegX.transform.localPosition = negX0 + Vector3.left * magnitude;
        ArrowPosX.transform.localPosition = posX0 + Vector3.right * magnitude;
        ArrowNegY.transform.localPosition = negY0 + Vector3.forward * magnitude;
        ArrowPosY.transform.localPosition = posY0 + Vector3.back * magnitude;
    }

    /// <summary>
    /// Hiding first means a message with no cells leaves all arrows inactive.
    /// </summary>
    private void OnShowMoveArrows(ShowMoveArrowsMessage obj)
    {
        HideMoveArrows();

        if (obj.Cells.Any())
        {
            ShowMoveArrows(obj.Cells);
        }
    }

    /// <summary>
    /// Expects at least one cell, which OnShowMoveArrows checks; with none the bounds would stay at
    /// int.MinValue/MaxValue.
    /// </summary>
    private void ShowMoveArrows(IEnumerable<Cell> cells)
    {
        _showArrows = true;

        var maxx = int.MinValue;
        var minx = int.MaxValue;
        var maxy = int.MinValue;
        var miny = int.MaxValue;
        foreach (var cell in cells)
        {
            maxx = Math.Max(cell.X, maxx);
            maxy = Math.Max(cell.Y, maxy);
            minx = Math.Min(cell.X, minx);
            miny = Math.Min(cell.Y, miny);
        }

        // Spans are inclusive. For x 2..4 and y 5..5, width 3 and height 1 give scale 1; for 0..5
        // by 0..5, min(6, 6) is capped at 4.
        _arrowScale = Math.Min(MaxArrowScale, Math.Min(maxx + 1 - minx, maxy + 1 - miny));

        foreach (var arrow in _arrows)
        {
            arrow.SetActive(true);
            arrow.transform.localScale = new Vector3(_arrowScale, _arrowScale, _arrowScale);
            
        }

        // The quad extends s units from its origin toward +x and -z. With shift = (s-1)/2 each
        // arrow lands just outside one edge of the box, centred on it. For a single cell (2,3) at
        // s = 1 the rest points are (1,0,-3), (3,0,-3), (2,0,-2) and (2,0,-4), which are the four
        // neighbouring cells.
        var shift = (_arrowScale-1)/2;
        negX0 = new Vector3(minx - 1 - 2*shift, 0, -(maxy + miny)/2f + shift);
        posX0 = new Vector3(maxx + 1, 0, -(maxy + miny)/2f + shift);
        negY0 = new Vector3((maxx + minx)/2f - shift, 0, -miny + 1 + 2*shift);
        posY0 = new Vector3((maxx + minx)/2f - shift, 0, -maxy - 1);
    }

    /// <summary>
    /// Deactivating the arrows and clearing the flag also stops Update from moving them.
    /// </summary>
    private void HideMoveArrows()
    {
        _showArrows = false;
        foreach (var arrow in _arrows)
        {
            arrow.SetActive(false);
        }
    }

    /// <summary>
    /// These accessors depend on the slot order fixed in CreateArrows.
    /// </summary>
    private GameObject ArrowPosX { get { return _arrows[0]; } }
    private GameObject ArrowPosY { get { return _arrows[1]; } }
    private GameObject ArrowNegX { get { return _arrows[2]; } }
    private GameObject ArrowNegY { get { return _arrows[3]; } }

    /// <summary>
    /// Each arrow is created inactive and carries a MoveArrow holding its grid direction. +X uses
    /// ArrowNw, +Y ArrowSe, -X ArrowSw and -Y ArrowNe.
    /// </summary>
    private void CreateArrows()
    {
        _arrows = new GameObject[4];

        _arrows[0] = CreateAndAttachMoveArrow("ArrowXPos", ArrowNw, _oneSquareMesh, new Vector2(1, 0));
        _arrows[1] = CreateAndAttachMoveArrow("ArrowYPos", ArrowSe, _oneSquareMesh, new Vector2(0, 1));
        _arrows[2] = CreateAndAttachMoveArrow("ArrowXNeg", ArrowSw, _oneSquareMesh, new Vector2(-1, 0));
        _arrows[3] = CreateAndAttachMoveArrow("ArrowYNeg", ArrowNe, _oneSquareMesh, new Vector2(0, -1));
    }

    /// <summary>
    /// Unit quad in the XZ plane, spanning from the origin toward +x and -z, so a local position of
    /// (X, 0, -Y) covers exactly cell (X, Y). u decreases as x grows, and v decreases as z goes
    /// negative.
    /// </summary>
    private void CreateSquareMesh()
    {
        _oneSquareMesh = new Mesh
                             {
                                 vertices = new[]
                                                {
                                                    new Vector3(0, 0, 0), // top left
                                                    new Vector3(1, 0, 0), // top right
                                                    new Vector3(1, 0, -1), // bottom right
                                                    new Vector3(0, 0, -1), // bottom left
                                                },
                                 triangles = new[] { 0, 1, 2, 0, 2, 3 },
                                 uv = new[]
                                          {
                                              new Vector2(1, 1),
                                              new Vector2(0, 1),
                                              new Vector2(0, 0),
                                              new Vector2(1, 0),
                                          }
                             };
        // Normals are derived from the triangle winding above, so the vertices and triangles must
        // be set before this call.
        _oneSquareMesh.RecalculateNormals();
    }

    /// <summary>
    /// Count() and ToArray() each enumerate Cells; the array supplies the IList count that pool
    /// growth needs.
    /// </summary>
    void OnShowValidCells(ShowValidCellsMessage obj)
    {
        ClearValidCells();
        if (obj.Cells.Count() > 0)
        {
            ShowValidCells(obj.Cells.ToArray());
        }
    }

    void OnShowInvalidCells(ShowInvalidCellsMessage obj)
    {
        ClearInvalidCells();
        if (obj.Cells.Count() > 0)
        {
            ShowInvalidCells(obj.Cells.ToArray());
        }
    }

    /// <summary>
    /// ClearValidCells has run just before, so every pooled object is in the unused list here.
    /// </summary>
    void ShowValidCells(IList<Cell> cells)
    {
        // Grow the pool until the loop below can take one object per cell from the front.
        while (_unusedValidCells.Count < cells.Count)
        {
            AddNewUnusedValidCell();
        }

        foreach (Cell cell in cells)
        {
            var cellGameObject = _unusedValidCells[0];
            _unusedValidCells.RemoveAt(0);
            _usedValidCells.Add(cellGameObject);

            cellGameObject.SetActive(true);
            cellGameObject.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);
        }
    }

    void ShowInvalidCells(IList<Cell> cells)
    {
        while (_unusedInvalidCells.Count < cells.Count)
        {
            AddNewUnusedInvalidCell();
        }

        foreach (Cell cell in cells)
        {
            var cellGameObject = _unusedInvalidCells[0];
            _unusedInvalidCells.RemoveAt(0);
            _usedInvalidCells.Add(cellGameObject);

            cellGameObject.SetActive(true);
            cellGameObject.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);
        }
    }

    /// <summary>
    /// New objects start inactive at the local origin and are parented to this component.
    /// </summary>
    void AddNewUnusedInvalidCell()
    {
        var unusedCell = CreateAndAttachInactiveGameObject("InvalidCell", InvalidCellMaterial, _oneSquareMesh);
        _unusedInvalidCells.Add(unusedCell);
    }

    void AddNewUnusedValidCell()
    {
        var unusedCell = CreateAndAttachInactiveGameObject("ValidCell", ValidCellMaterial, _oneSquareMesh);
        _unusedValidCells.Add(unusedCell);
    }

    /// <summary>
    /// Each object is appended to the unused list and deactivated before it is removed, because
    /// both steps read index 0.
    /// </summary>
    void ClearInvalidCells()
    {
        while (_usedInvalidCells.Count > 0)
        {
            _unusedInvalidCells.Add(_usedInvalidCells[0]);
            _usedInvalidCells[0].SetActive(false);
            _usedInvalidCells.RemoveAt(0);
        }
    }

    void ClearValidCells()
    {
        while (_usedValidCells.Count > 0)
        {
            _unusedValidCells.Add(_usedValidCells[0]);
            _usedValidCells[0].SetActive(false);
            _usedValidCells.RemoveAt(0);
        }
    }

    /// <summary>
    /// Parenting to this transform makes every later localPosition relative to the overlay's own
    /// transform.
    /// </summary>
    GameObject CreateAndAttachInactiveGameObject(string gameObjectName, Material material, Mesh mesh)
    {
        var go = new GameObject(gameObjectName);

        var rend = go.AddComponent<MeshRenderer>();
        var filter = go.AddComponent<MeshFilter>();
        rend.material = material;
        filter.mesh = mesh;

        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        
        go.SetActive(false);

        return go;
    }

    /// <summary>
    /// MoveDirection is a grid step, such as (1, 0) for +X.
    /// </summary>
    GameObject CreateAndAttachMoveArrow(string gameObjectName, Material material, Mesh mesh, Vector2 MoveDirection)
    {
        GameObject go = CreateAndAttachInactiveGameObject(gameObjectName, material, mesh);
        MoveArrow ma = go.AddComponent<MoveArrow>();
        ma.Direction = MoveDirection;
        return go;
    }
}
