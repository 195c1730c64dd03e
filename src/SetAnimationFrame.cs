/*
 * Names one frame and its atlas, keeps the sprite once one is assigned, and queues callbacks that
 * wait for that sprite.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Resources;
using UnityEngine;

public class SetAnimationFrame
{
	#region Variables

	private readonly string _name;
	private readonly string _atlasName;
	private Sprite _sprite;
	private readonly SetAnimation _animation;
	private LinkedList<Action<Sprite>> _initTargets;
	private bool _isInitialized;

	#endregion

	#region Constructors

	public SetAnimationFrame(IGraphSerializer graphSerializer, SetAnimation animation)
	{
		_animation = animation;
		_name = graphSerializer.GetAttribute("name", string.Empty);
		_atlasName = graphSerializer.GetAttribute("atlas", string.Empty);
	}

	#endregion

	public string Name { get { return _name; } }

	public void AddInitializationTarget(Action<Sprite> onInitialized)
	{
		// If a sprite is already present the callback runs at once; otherwise it waits in a list
		// the setter runs once.
		if (_sprite != null)
		{
			onInitialized(_sprite);
		}
		else
		{
			AddToInitList(onInitialized);
		}
	}

	private void AddToInitList(Action<Sprite> onInitialized)
	{
		if (_initTargets == null)
		{
			_initTargets = new LinkedList<Action<Sprite>>();
		}
		_initTargets.AddLast(onInitialized);
	}

	public Sprite Sprite
	{
		get { return _sprite; }
		set
		{
			_sprite = value;
			// A non-null sprite marks the frame initialized for good and flushes queued callbacks;
			// setting null leaves that flag alone.
			if (_sprite != null)
			{
				_isInitialized = true;
				InvokeInitTargets();

				// The size check runs after the callbacks, so they still receive a near-zero-size
				// sprite while later reads of Sprite return null.
				if (_sprite.rect.width <= 0.0001f
					|| _sprite.rect.height < 0.0001f)
				{
					_sprite = null;
				}
			}
		}
	}

	public bool IsInitialized { get { return _isInitialized; } }

	private void InvokeInitTargets()
	{
		if (_initTargets == null)
		{
			return;
		}
		foreach (var actionSpriteTarget in _initTargets)
		{
			actionSpriteTarget(_sprite);
		}
		_initTargets = null;
	}

	public SetAnimation Animation
	{
		get { return _animation; }
	}

	public string AtlasName
	{
		get { return _atlasName; }
	}
}
