/*
 * Parses one animation set definition: its name, frame rate, animations keyed by name, idle
 * atlases, full atlas list and patch flag.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Resources;

public class AnimationSet
{
	private readonly Dictionary<string, SetAnimation> _animations;
	private readonly string _name;
	private readonly string[] _atlasNames;
	private readonly float _fps;
	private readonly bool _patch;
	private readonly string[] _idleAtlasNames;

	public AnimationSet(IGraphSerializer graphSerializer)
	{
		_name = graphSerializer.GetAttribute("name", string.Empty);
		// Invariant culture parses "15.0" the same under any locale; a missing attribute means 15
		// fps.
		_fps = float.Parse(graphSerializer.GetAttribute("fps", "15.0"), CultureInfo.InvariantCulture);
		// Every child of "animations" becomes an animation whatever its tag; a duplicate name
		// makes ToDictionary throw.
		_animations = graphSerializer.GetChildNode("animations")
			.GetChildNodes()
			.Select(each => new SetAnimation(each, this))
			.ToDictionary(each => each.Name, each => each);
		_idleAtlasNames = graphSerializer.GetChildNode("idleAtlasses")
			.GetChildNodes()
			.Select(each => each.GetAttribute("name", string.Empty)).ToArray();

		// Idle atlases come first, followed by the special ones.
		_atlasNames = _idleAtlasNames
			.Concat(graphSerializer.GetChildNode("specialAtlasses")
				.GetChildNodes()
				.Select(each => each.GetAttribute("name", string.Empty)))
			.ToArray();

		_patch = bool.Parse(graphSerializer.GetAttribute("isPatch", "false"));
	}

	public string[] IdleAtlasNames { get { return _idleAtlasNames; } }

	public IEnumerable<SetAnimation> Animations { get { return _animations.Values; } }

	public string Name { get { return _name; } }

	public IEnumerable<string> AtlasNames
	{
		get { return _atlasNames; }
	}

	public float Fps { get { return _fps; } }

	public bool Patch { get { return _patch; } }
}
