/*
 * Plays one copy of an animation set, turning time passed to Advance into frame steps at the set's
 * frame rate. At the end of an animation, a weighted random transition picks the next one unless a
 * forced animation takes over.
 */
using System;
using System.Linq;
using GalsaNia.Core.Utils;
using UnityEngine;

public class AnimationSetInstance
{
	private static readonly System.Random _random = new System.Random();
	private readonly AnimationSet _template;
	private SetAnimation _running;
	private float _frameTime;
	private int _frame;
	private readonly float _frameLength;
	private string _forceAnimation;

	public AnimationSetInstance(AnimationSet template)
	{
		_template = template;
		_frameLength = 1.0f / template.Fps;
		_running = template.Animations.First(each => each.IsIdle);
		// Next(n) returns 0 to n−1, so the start frame lies between 0 and Count − 2.
		_frame = _random.Next(_running.Frames.Count - 1); // Randomize frame
	}

	public string ForceAnimation { get { return _forceAnimation; } set { _forceAnimation = value; AnimationFinished = false; } }

	public bool AnimationFinished
	{
		get;
		private set;
	}

	public bool LoopAnimation { get; set; }
	public Sprite Sprite
	{
		get
		{
			if (_running.Frames.Count < _frame + 1)
			{
				Logger.Log("[Animation] Frame not found! - Name:" + _running.Name + " Frame: " + _frame, LogLevel.Error);
			}
			return _running.Frames[_frame].Sprite;
		}
	}

	public void Advance(float deltaTime)
	{
		_frameTime += deltaTime;

		// At 15 fps each frame lasts about 0.0667 s, so a 0.25 s step advances three frames and
		// carries about 0.05 s.
		while (_frameTime > _frameLength)
		{
			_frameTime -= _frameLength;
			AdvanceFrame();
		}
	}

	private void AdvanceFrame()
	{
		if (ForceAnimation != null && ForceAnimation != _running.Name)
		{
			RefreshForcedAnimation();
			return;
		}

		if (_frame < _running.Frames.Count - 1)
		{
			// Not in the last frame.
			_frame++;
		}
		else
		{
			//At the last frame
			AdvanceAnimation();
		}
	}

	private void RefreshForcedAnimation()
	{
		_frame = 0;
		_running = _template.Animations.First(t => t.Name == ForceAnimation);
	}

	private void AdvanceAnimation()
	{
		_frame = 0;

		if (ForceAnimation == null)
		{
			var roll = _random.NextDouble();
			double accumulator = 0;
			foreach (var each in _running.Transitions)
			{
				accumulator += each.Probability;
				// Probabilities accumulate in order: with 0.3 and 0.5, a roll of 0.6 picks the
				// second, and a roll above the sum replays the current animation. A target with
				// any frame lacking a sprite gives way to the first idle animation.
				if (roll <= accumulator)
				{
					_running = each.Target.FullyLoaded ? each.Target : _template.Animations.First(eachAnimation => eachAnimation.IsIdle);
					return;
				}
			}
		}
		else if (!LoopAnimation)
		{
			// The frame is already reset, so the forced animation keeps replaying; only this flag
			// reports the end.
			AnimationFinished = true;
		}
	}
}
