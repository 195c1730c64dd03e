/*
 * Holds a named sprite sequence: its frames and the animations defined over frame ranges.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Park;
using UnityEngine;

public class SpriteArrayDefintion
{
	
	public string name;

	public Sprite[] frames;
	
	public AnimationDefinition[] animations;
	
}
