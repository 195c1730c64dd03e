/*
 * Builds Unity meshes for ground rendering: chunk meshes of cells with one material, border meshes
 * textured by each cell's neighbour transition code, a single ground tile and a private
 * three-faced box. Transition codes are bit masks over the eight neighbours, and
 * GetTransitionTexCell maps the codes it knows to a cell of the border texture. The ground and
 * border meshes size their arrays from a caller-supplied cellCount. They fill quads in scan order
 * (X outer, Y inner) with a running index. Cell Y maps to negative Z throughout.
 */
using GalsaNia.Core.Service;
using UnityEngine;

internal class MeshBuilder
{
    /// <summary>
    /// Neighbour bits for the transition code: the four sides take 1 to 8 and the four diagonals 16
    /// to 128, so a code with west and north set is 3.
    /// </summary>
    private const int MaskW = 1;
    private const int MaskN = 2;
    private const int MaskE = 4;
    private const int MaskS = 8;
    private const int MaskNW = 16;
    private const int MaskNE = 32;
    private const int MaskSW = 64;
    private const int MaskSE = 128;

    public MeshBuilder()
    {
    }


    /// <summary>
    /// Builds a seven-vertex box shell of three faces. Each vertex's UV comes from projecting it
    /// through a fixed rotation and a sqrt(2) scale and mapping the result into uvRect. The
    /// vertices are then shifted so the lower face sits at y = 0.
    /// </summary>
    private Mesh CreateRenderBox(Vector3 size, Rect uvRect, Vector2 uvOffset, bool generateNormals,
        Vector2 normalizedUVSize)
    {
        var mesh = new Mesh();
        var vertices = new Vector3[7];
        var x = size.x*0.5f;
        // y holds the lower face (minus half the height) and minY the upper one (plus half), so
        // vertices 0 to 2 lie on the bottom and 3 to 6 on the top.
        var y = size.y*-0.5f;
        var z = size.z*0.5f;


        var minX = size.x*-0.5f;
        var minY = size.y*0.5f;
        var minZ = size.z*-0.5f;

        vertices[0] = new Vector3(x, y, z);
        vertices[1] = new Vector3(x, y, minZ);
        vertices[2] = new Vector3(minX, y, minZ);
        vertices[3] = new Vector3(x, minY, z);
        vertices[4] = new Vector3(x, minY, minZ);
        vertices[5] = new Vector3(minX, minY, minZ);
        vertices[6] = new Vector3(minX, minY, z);

        // Six triangles give three quads: the +X side (0, 1, 4, 3), the -Z side (1, 2, 5, 4) and
        // the top (3, 4, 5, 6).
        var trianlges = new []
        {
            0, 1, 4,
            4, 3, 0,
            4, 1, 2,
            2, 5, 4,
            3, 4, 5,
            5, 6, 3        
        };

        var uvs = new Vector2[7];

        var sqrt2 = 1.41421356237f;

        var normalizeEuler = Quaternion.Euler(new Vector3(26.56505f, 315, 0)); //some euler angle normalize VertexTransformations
                                                                              
        // The transpose of a rotation is its inverse, so each point is scaled by sqrt(2) and then
        // rotated back by the fixed Euler rotation; the result's x and y become the raw UV.
        var normalizeMatrix = Matrix4x4.TRS(Vector3.zero, normalizeEuler, Vector3.one).transpose * Matrix4x4.Scale(new Vector3(sqrt2, sqrt2, sqrt2));


        var _x = uvRect.xMin;
        var _y = uvRect.yMin;
        var width = uvRect.width;
        var height = uvRect.height;

        // Dividing by normalizedUVSize rescales the projected coordinates; a zero component gives
        // an infinite scale.
        var nUvScaleX = 1/normalizedUVSize.x;
        var nUvScaleY = 1 / normalizedUVSize.y;

        for (int  i  = 0; i < vertices.Length; i++)
        {           
            var normalized = normalizeMatrix.MultiplyPoint3x4(vertices[i]);  

            uvs[i] = new Vector2(normalized.x, normalized.y);

            var uv = uvs[i];

            // Adding 0.5 centres the projection, so a vertex that projects to (0, 0) lands in the
            // middle of uvRect, shifted by uvOffset.
            uvs[i] = new Vector2(
                (float)(_x + uvOffset.x + ((uv.x * nUvScaleX + 0.5f) * width)),
                (float)(_y + uvOffset.y + ((uv.y * nUvScaleY + 0.5f) * height))
                );
        }


        // Vertex 0 is on the lower face at -size.y/2, so adding its negation lifts the box until
        // the lower face is at 0 and the top at size.y.
        var newY = -1* vertices[0].y;

        for (int i = 0; i < vertices.Length; i++)
        {
            var newVec = vertices[i];
            newVec.y += newY;
            vertices[i] = newVec;
        }       

        mesh.vertices = vertices;
        mesh.triangles = trianlges;
        mesh.uv = uvs;


        if(generateNormals)
        {
            // Normals are fixed diagonal directions, flat for the lower vertices and tilted upward
            // for the upper ones; without generateNormals the mesh gets none.
            var normals = new Vector3[7];
            normals[0] = new Vector3(1,0,1).normalized;
            normals[1] = new Vector3(1,0,-1).normalized;
            normals[2] = new Vector3(-1,0,1).normalized;

            normals[3] = new Vector3(1,1,1).normalized;
            normals[4] = new Vector3(1,1,-1).normalized;
            normals[5] = new Vector3(-1,1,1).normalized;
            normals[6] = new Vector3(-1,1,-1).normalized;

            mesh.normals = normals;
        }


        return mesh;
    }



    /// <summary>
    /// Emits one quad per chunk cell whose material id equals currentMaterialId. x and y are the
    /// chunk's origin in world cells; they feed only the transition lookup and the UVs, while
    /// vertices stay chunk-local. cellCount must be at least the number of matching cells, or the
    /// array writes go out of range. Any excess stays as zero vertices and indices, which form
    /// degenerate triangles.
    /// </summary>
    public Mesh CreateGroundMesh(int x, int y, int width, int height, GroundRenderComponent.GroundRenderChunk chunk, int currentMaterialId, int cellCount)
    {
        var indices = chunk.materialIds;
        var mesh = new Mesh() { name = "GroundMesh" };

        var cellWidth = 1;
        var cellHeight = 1;

        // Each set side bit pulls that edge in by 0.2, so a cell at (2, 3) with W and N set spans
        // x 2.2 to 3 and y 3.2 to 4.
        var borderOffsetFix = 0.2f; // für die border, da die textur nicht so dargestellt wird wie die echte Datenhaltung

        var vertexCount = 4;

        var terrainVertices = new Vector3[vertexCount * cellCount];
        var terrainIndices = new int[6 * cellCount];

        var terrainUvs = new Vector2[vertexCount * cellCount];

     
        // The ground texture is stepped in 1/8 across and 1/16 down.
        var texWidthUV = 1f / 8f;
        var texHeightUV = texWidthUV * 1 / 2;

        int vertIndex = 0;
        for (int determinedX = 0; determinedX < 0 + width; determinedX += cellWidth)
        {
            for (int determinedY = 0; determinedY < 0 + height; determinedY += cellHeight)
            {
                // materialIds is indexed chunk-locally, so it must be at least width by height.
                if (indices[determinedX, determinedY] == currentMaterialId)
                {
                    //find Transition tile
                    var neighbouringCode = chunk.GetTransitionIdAt(x + determinedX, y + determinedY);

                    var rect = new Rect(determinedX, determinedY, cellWidth, cellHeight);

                    // Only the four side bits shrink the quad; diagonal bits leave it whole.
                    if ((neighbouringCode & MaskW) == MaskW)
                    {
                        rect.xMin += borderOffsetFix;
                    }

                    if ((neighbouringCode & MaskN) == MaskN)
                    {
                        rect.yMin += borderOffsetFix;
                    }

                    if ((neighbouringCode & MaskE) == MaskE)
                    {
                        rect.xMax -= borderOffsetFix;
                    }

                    if ((neighbouringCode & MaskS) == MaskS)
                    {
                        rect.yMax -= borderOffsetFix;
                    }

                    // Rect y grows down the grid and maps to negative Z, so vertex 0 is the corner
                    // at xMin and -yMin.
                    terrainVertices[vertIndex * 4] = new Vector3(rect.xMin, 0, -rect.yMin);
                    terrainVertices[vertIndex * 4 + 1] = new Vector3(rect.xMax, 0, -rect.yMin);
                    terrainVertices[vertIndex * 4 + 2] = new Vector3(rect.xMin, 0, -rect.yMax);
                    terrainVertices[vertIndex * 4 + 3] = new Vector3(rect.xMax, 0, -rect.yMax);

                    // Two triangles, (0, 1, 2) and (1, 3, 2), cover the quad; the border and tile
                    // meshes use the same winding.
                    terrainIndices[vertIndex * 6] = vertIndex * 4;
                    terrainIndices[vertIndex * 6 + 1] = vertIndex * 4 + 1;
                    terrainIndices[vertIndex * 6 + 2] = vertIndex * 4 + 2;
                    terrainIndices[vertIndex * 6 + 3] = vertIndex * 4 + 1;
                    terrainIndices[vertIndex * 6 + 4] = vertIndex * 4 + 3;
                    terrainIndices[vertIndex * 6 + 5] = vertIndex * 4 + 2;


                  // row and column are diagonal coordinates in world cells (row = X - Y, column =
                  // X + Y), so world cell (3, 1) gives row 2 and column 4, and its first UV is
                  // (0.25, 0.75).
                  var row = determinedX + x - determinedY - y;
                   var column = determinedX + x + determinedY + y;

                    // The four UVs form a diamond: top point, one step right and down, one step
                    // left and down, and bottom point two steps down. They cover the whole cell,
                    // not the inset rect.
                    terrainUvs[vertIndex * 4] = new Vector2(texWidthUV * row, 1.0f - texHeightUV * column);
                    terrainUvs[vertIndex * 4 + 1] = new Vector2(texWidthUV * (row + 1), 1.0f - texHeightUV * (column + 1));
                    terrainUvs[vertIndex * 4 + 2] = new Vector2(texWidthUV * (row - 1), 1.0f - texHeightUV * (column + 1));
                    terrainUvs[vertIndex * 4 + 3] = new Vector2(texWidthUV * row, 1.0f - texHeightUV * (column + 2));
                    vertIndex++;
                }
            }
        }

        mesh.vertices = terrainVertices;
        mesh.triangles = terrainIndices;

        mesh.uv = terrainUvs;
        return mesh;
    }

    /// <summary>
    /// Emits a full-cell quad for each cell whose transition code is nonzero, whose material is
    /// currentMaterialId and whose code maps to a texture cell. Codes that mix bits beyond the
    /// single and paired cases of GetTransitionTexCell are skipped. As in the ground mesh,
    /// cellCount must cover the quads emitted, and any excess stays zero.
    /// </summary>
    public Mesh CreateGroundBorderMesh(int x, int y, int width, int height, GroundRenderComponent.GroundRenderChunk chunk,
        int currentMaterialId, int cellCount)
    {
        var mesh = new Mesh() {name = "GroundBorderMesh count " + cellCount};

        
        var cellWidth = 1;
        var cellHeight = 1;

        var terrainVertices = new Vector3[4 * cellCount];
        var terrainIndices = new int[6 * cellCount];
        var terrainUvs = new Vector2[4 * cellCount];

        var vertexIndex = 0;


        var texWidthUV = 1f / 8f;
        var texHeightUV = texWidthUV * 1 / 2;

        // The border texture is stepped in 0.125 units; each transition cell is a diamond two
        // steps wide and two steps tall.
        var realBorderWidth = 0.125f;
        var realBorderHeight = 0.125f;

        for (int determinedX = 0; determinedX < 0 + width; determinedX += cellWidth)
        {
            for (int determinedY = 0; determinedY < 0 + height; determinedY += cellHeight)
            {
                  //find Transition tile
                    var neighbouringCode = chunk.GetTransitionIdAt(x + determinedX, y + determinedY);

                    //wir müssen auch nach der textur des  ground ausgehen / wir wollen ja das gras dort immer sichtbar ist 
                    var fromMaterialId = chunk.GetMaterialIdAt(x + determinedX, y + determinedY);
                    // The material here is looked up by world cell, while the ground mesh reads
                    // materialIds with chunk-local indices.
                    int transitionRow, transitionColumn;

                    //hole row column via id
                    GetTransitionTexCell(neighbouringCode, out transitionRow, out transitionColumn);

                    //wir wollen nur wenn man eine 
                    //transition hat und dieses feld ist vom current material 
                    //wenn das feld darüber als gras definiert ist dann möchten wir keine
                    //border sehen und die vorhandenen steine sind eben klein und bedeckt 
                    if ((neighbouringCode > 0 && fromMaterialId == currentMaterialId && transitionRow >= 0 && transitionColumn >= 0))
                    {
                        // Unlike the ground mesh, the border quad always spans the whole cell with
                        // no inset.
                        terrainVertices[vertexIndex * 4] = new Vector3(determinedX, 0f, -determinedY);
                        terrainVertices[vertexIndex * 4 + 1] = new Vector3(determinedX + cellWidth, 0, -determinedY);
                        terrainVertices[vertexIndex * 4 + 2] = new Vector3(determinedX, 0, -determinedY - cellHeight);
                        terrainVertices[vertexIndex * 4 + 3] = new Vector3(determinedX + cellWidth, 0,
                            -determinedY - cellHeight);

                        terrainIndices[vertexIndex * 6] = vertexIndex * 4;
                        terrainIndices[vertexIndex * 6 + 1] = vertexIndex * 4 + 1;
                        terrainIndices[vertexIndex * 6 + 2] = vertexIndex * 4 + 2;
                        terrainIndices[vertexIndex * 6 + 3] = vertexIndex * 4 + 1;
                        terrainIndices[vertexIndex * 6 + 4] = vertexIndex * 4 + 3;
                        terrainIndices[vertexIndex * 6 + 5] = vertexIndex * 4 + 2;

                        // MaskW maps to row 1, column 2, which gives UVs (0.625, 0.75), (0.75,
                        // 0.625), (0.5, 0.625) and (0.625, 0.5) for the four corners.
                        terrainUvs[vertexIndex*4] = new Vector2((transitionColumn*2+1)*realBorderWidth, 1.0f - transitionRow*2*realBorderHeight); //oben rechts
                        terrainUvs[vertexIndex * 4 + 1] = new Vector2((transitionColumn * 2 + 2) * realBorderWidth, 1.0f - (transitionRow * 2 + 1) * realBorderHeight); //rechts 
                        terrainUvs[vertexIndex * 4 + 2] = new Vector2(transitionColumn *2* realBorderWidth, 1.0f - (transitionRow * 2 + 1) * realBorderHeight); //links 
                        terrainUvs[vertexIndex * 4 + 3] = new Vector2((transitionColumn * 2 + 1) * realBorderWidth, 1.0f - (transitionRow * 2 + 2) * realBorderHeight);


                        vertexIndex++;
                    }
                
            }
        }


        mesh.vertices = terrainVertices;
        mesh.triangles = terrainIndices;

        mesh.uv = terrainUvs;
        return mesh;
        
    }


    /// <summary>
    /// Maps only exact codes: two adjacent sides, one side or one diagonal. Any other value, zero
    /// included, yields (-1, -1), so the caller skips the cell.
    /// </summary>
    private void GetTransitionTexCell(int tileId, out int texRow, out int texCol)
    {
        switch (tileId)
        {
            // Paired sides are the corner pieces in row 0, single sides fill rows 1 and 2, and
            // lone diagonals fill row 3.
            case MaskN | MaskW:
                texRow = 0;
                texCol = 1;
                break;
            case MaskN | MaskE:
                texRow = 0;
                texCol = 0;
                break;
            case MaskE | MaskS:
                texRow = 0;
                texCol = 2;
                break;
            case MaskW | MaskS:
                texRow = 0;
                texCol = 3;
                break;

            case MaskN:
                texRow = 1;
                texCol = 0;
                break;
            case MaskW:
                texRow = 1;
                texCol = 2;
                break;

            case MaskE:
                texRow = 2;
                texCol = 0;
                break;
            case MaskS:
                texRow = 2;
                texCol = 2;
                break;

            case MaskNW:
                texRow = 3;
                texCol = 1;
                break;
            case MaskNE:
                texRow = 3;
                texCol = 0;
                break;
            case MaskSW:
                texRow = 3;
                texCol = 2;
                break;
            case MaskSE:
                texRow = 3;
                texCol = 3;
                break;
            default:
                texRow = -1;
                texCol = -1;
                break;
        }
    }

    /// <summary>
    /// A single upward-facing quad two cells wide, spanning -0.5 to 1.5 in X and 0.5 to -1.5 in Z,
    /// so it overhangs a one-cell square by half a cell on every side.
    /// </summary>
    public Mesh CreateGroundTile()
    {
        var mesh = new Mesh();

        var vertices = new Vector3[4];
        vertices[0] = new Vector3(-0.5f, 0.0f, 0.5f);
        vertices[1] = new Vector3(1.5f, 0.0f, 0.5f);
        vertices[2] = new Vector3(-0.5f, 0.0f, -1.5f);
        vertices[3] = new Vector3(1.5f, 0.0f, -1.5f);

        mesh.vertices = vertices;

        var trianlges = new int[6];
        trianlges[0] = 0;
        trianlges[1] = 1;
        trianlges[2] = 2;
        trianlges[3] = 1;
        trianlges[4] = 3;
        trianlges[5] = 2;

        mesh.triangles = trianlges;

        var normals = new Vector3[4];
        normals[0] = Vector3.up;
        normals[1] = Vector3.up;
        normals[2] = Vector3.up;
        normals[3] = Vector3.up;
        mesh.normals = normals;

        var uvs = new Vector2[4];
        // The UVs form a diamond in the upper half of the texture: top (0.5, 1), right (1, 0.75),
        // left (0, 0.75) and bottom (0.5, 0.5).
        uvs[0] = new Vector2(0.5f, 1);
        uvs[1] = new Vector2(1, 0.75f);
        uvs[2] = new Vector2(0, 0.75f);
        uvs[3] = new Vector2(0.5f, 0.5f);
        mesh.uv = uvs;
       
        return mesh;

    }
}
