/*
 * Holds one named animation whose frames and outgoing transitions are built from child nodes, each
 * with a back reference to this animation, which in turn points to its set.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;

public class SetAnimation
{
	private readonly string _name;
	private readonly bool _isIdle;
	private readonly SetAnimationFrame[] _frames;
	private readonly SetAnimationTransition[] _transitions;
	private readonly AnimationSet _set;

	public SetAnimation(IGraphSerializer graphSerializer, AnimationSet set)
	{
		_set = set;
		_name = graphSerializer.GetAttribute("name", string.Empty);
		_isIdle = bool.Parse(graphSerializer.GetAttribute("isIdle", "false"));
		_frames = graphSerializer.GetChildNode("frames").GetChildNodes().Select(each =>
			new SetAnimationFrame(each, this)).ToArray();
		_transitions = graphSerializer.GetChildNode("transitions").GetChildNodes()
			.Select(each => new SetAnimationTransition(each, this)).ToArray();
	}

	public string Name { get { return _name; } }
	public bool IsIdle { get { return _isIdle; } }
	public IList<SetAnimationFrame> Frames { get { return _frames; } }
	public AnimationSet Set { get { return _set; } }

	public SetAnimationTransition[] Transitions { get { return _transitions; } }

	public bool FullyLoaded
	{
		// True once every frame has received a non-null sprite; an animation with no frames counts
		// as loaded.
		get { return _frames.All(each => each.IsInitialized); }
	}
}
