/*
 * Keyed store of sprite sequences filled from two sides that may arrive in either order.
 * SetSprites supplies frames and SetAnimationDefinitions supplies animations; each creates the
 * entry if it is missing and updates it otherwise. Load reads spritesheet nodes from a graph
 * serializer and feeds their animations in. Only SetSprites announces the change on the message
 * bus.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class SpriteArrayRepository : Definitions<string, SpriteArrayDefintion>, IGraphLoader
{
    private IMessageBus _messageBus;

    public SpriteArrayRepository(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    internal void SetSprites(string p, Sprite[] sprites)
    {
        if (Contains(p))
        {
            GetEntry(p).frames = sprites;
        }
        else
        {
            // A new entry made from sprites alone gets one idle animation from frame 0 to the
            // frame count, so 12 frames give EndFrame 12.
            AddDefinition(p, new SpriteArrayDefintion() {name = p, frames = sprites, animations = new[] {
                new AnimationDefinition()
                {
                    Name = "idle",
                    StartFrame = 0,
                    EndFrame = sprites.Length
                }

            }});
        }

        _messageBus.Publish<ResourceMessage>(new ResourceMessage(this, p));
    }
    
    
    public void SetAnimationDefinitions(string p, AnimationDefinition[] animationDefinitions)
    {
        if (Contains(p))
        {
            GetEntry(p).animations = animationDefinitions;
        }
        else
        {
            // An entry created here has no frames until SetSprites runs.
            AddDefinition(p, new SpriteArrayDefintion() { name = p, animations = animationDefinitions });
        }

    }

    public void Load(IGraphSerializer element)
    {
        foreach (var spriteSheetNode in element.GetChildNodes("spritesheet"))
        {
            LoadElement(spriteSheetNode);
        }
    }

    private void LoadElement(IGraphSerializer spriteSheetNode)
    {
        // A missing id attribute gives an empty-string key.
        var name = spriteSheetNode.GetAttribute("id", string.Empty);

        var animations = spriteSheetNode.GetChildNode("animations");

        List<AnimationDefinition> animationDefs = new List<AnimationDefinition>();

        if(animations != null)
        {
            foreach (var animation in animations.GetChildNodes("*"))
            {
                var animName = animation.Name;
                var animRange = animation.Text;

                // Each child's text is a start-end pair such as "0-7", which gives StartFrame 0
                // and EndFrame 7; text without a dash or with non-numbers throws.
                var frameIds = animRange.Split(new[] {'-'});
                animationDefs.Add(new AnimationDefinition
                {
                    Name = animName,
                    
                    StartFrame = int.Parse(frameIds[0]),
                    EndFrame = int.Parse(frameIds[1])
                });
            }    
        }
              

        // Stored even with no animations, which replaces any existing ones with an empty array.
        SetAnimationDefinitions(name, animationDefs.ToArray());
    }
}
