/*
 * Wraps loaded texture arrays in SpriteDefinition render settings chosen by key prefix and exact
 * name, stores them by key, then publishes a ResourceMessage so that subscribers learn the key is
 * available. Keys that start with "grounds" keep only the field defaults, which already include
 * HalfPlane. Keys that start with "enclosures" get a 2×1×2 render box with adjustments for certain
 * names. All other keys get a half-plane with zero box sizes.
 */
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

public class TextureRepository : Definitions<string, SpriteDefinition>
{
	private IMessageBus _messageBus;
	public TextureRepository(IMessageBus messageBus)
	{
		_messageBus = messageBus;
	}

	internal void Add(string p, Texture2D[] sprite)
	{

        if (p.StartsWith("grounds"))
        {
            AddDefinition(p, new SpriteDefinition
            {
                Textures = sprite
            });
        }
        else if (p.StartsWith("enclosures"))
        {
            // Exact names override the generic enclosure box: the two outer corners keep the 2×1×2
            // box but shift their UVs by 0.2 on Y or 0.4 on X, and the two edges use a thin
            // 0.1×1×4 box.
            if (p == "enclosures.enc_gras_outer_corner_s")
            {
                AddDefinition(p, new SpriteDefinition
                {
                    Textures = sprite,
                    meshType = MeshType.HalfPlane,
                    RenderBoxSizeX = 2,
                    RenderBoxSizeY = 1,
                    RenderBoxSizeZ = 2,
                    uvOffsetY = .2f
                });
            }
            else if (p == "enclosures.enc_gras_outer_corner_w")
            {
                AddDefinition(p, new SpriteDefinition
                {
                    Textures = sprite,
                    meshType = MeshType.HalfPlane,
                    RenderBoxSizeX = 2,
                    RenderBoxSizeY = 1,
                    RenderBoxSizeZ = 2,
                    uvOffsetX = .4f
                });
            }
            else if (p == "enclosures.enc_gras_edge_nw")
            {
                AddDefinition(p, new SpriteDefinition
                {
                    Textures = sprite,
                    meshType = MeshType.HalfPlane,
                    RenderBoxSizeX = .1f,
                    RenderBoxSizeY = 1,
                    RenderBoxSizeZ = 4
                });
            }
            else if (p == "enclosures.enc_gras_edge_se")
            {
                AddDefinition(p, new SpriteDefinition
                {

                    Textures = sprite,
                    meshType = MeshType.HalfPlane,
                    RenderBoxSizeX = .1f,
                    RenderBoxSizeY = 1,
                    RenderBoxSizeZ = 4

                });
            }
            else
            {
                AddDefinition(p, new SpriteDefinition
                {
                    Textures = sprite,
                    meshType = MeshType.HalfPlane,
                    RenderBoxSizeX = 2,
                    RenderBoxSizeY = 1,
                    RenderBoxSizeZ = 2
                });
            }
        }
        else
        {
            // Sets meshType explicitly to the same value as the field default; box sizes and UV
            // offsets stay zero.
            AddDefinition(p, new SpriteDefinition
            {
                Textures = sprite,
                meshType = MeshType.HalfPlane
            });
        }
        
        // Published after AddDefinition in every branch, so subscribers are told only once the
        // definition has been registered.
        _messageBus.Publish(new ResourceMessage(this, p));
	}
}

/// <summary>
/// Serializable render settings for one texture set: the mesh type, the render box size on each
/// axis and a UV offset. Floats that are not set stay zero.
/// </summary>
[System.Serializable]
public class SpriteDefinition
{
	public Texture2D[] Textures;
	public MeshType meshType = MeshType.HalfPlane;
	public float RenderBoxSizeX;
	public float RenderBoxSizeY;
	public float RenderBoxSizeZ;

    public float uvOffsetX;
    public float uvOffsetY;
}
