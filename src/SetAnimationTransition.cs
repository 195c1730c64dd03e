/*
 * Describes a weighted move to another animation of the same set, with the weight parsed from
 * "prob" (default 0).
 */
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Resources;

public class SetAnimationTransition
{
	private readonly string _target;
	private readonly float _probability;
	private readonly SetAnimation _animation;

	public SetAnimationTransition(IGraphSerializer graphSerializer, SetAnimation animation)
	{
		_animation = animation;
		_target = graphSerializer.GetAttribute("target", string.Empty);
		_probability = float.Parse(graphSerializer.GetAttribute("prob", "0.0"), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Looked up by name on every access; First throws InvalidOperationException if no animation
	/// has that name.
	/// </summary>
	public SetAnimation Target { get { return _animation.Set.Animations.First(each => each.Name == _target); } }

	public float Probability { get { return _probability; } }

	public SetAnimation Animation { get { return _animation; } }
}
