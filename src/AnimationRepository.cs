/*
 * Holds the loaded animation sets and an index of their frames by sprite name, and fills those
 * frames with sprites from atlas bundles. Load parses set definitions and then indexes their
 * frames. GetSetInstance and GetImage request each atlas they touch at most once, reserving a
 * guessed cost from a memory budget. Handle later gets the loaded bundle and returns that guess.
 * It then charges the real texture cost, or drops the bundle if it does not fit, and hands the
 * bundle's sprites to frames by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;

public class AnimationRepository : IResourceTypeHandler, IGraphLoader
{
	#region Statics

	private const int TextureAtlasGuess = 2048;
	private const int GUIAtlasGuess = 256 * 256;

	#endregion

	private readonly IResourceManager _resourceManager;
	private readonly Dictionary<string, AnimationSet> _animationSets;
	private readonly Dictionary<string, SetAnimationFrame> _frames;
	private readonly HashSet<string> _requestedAtlasses;
	private int _availableMemory;


	public AnimationRepository(IResourceManager resourceManager)
	{
		// Example: 1024 graphics plus 2048 system gives 2304, so a release build gets 2304 × 256 −
		// 65536 = 524288 and a debug build 2304 × 128 − 65536 = 229376, clamped at zero.
		_availableMemory = Math.Max(0, (SystemInfo.graphicsMemorySize + SystemInfo.systemMemorySize - 768) * (Debug.isDebugBuild ? 128 : 256) - GUIAtlasGuess);

		_resourceManager = resourceManager;
		_animationSets = new Dictionary<string, AnimationSet>();
		_frames = new Dictionary<string, SetAnimationFrame>();
		_requestedAtlasses = new HashSet<string>();
	}

	public void Load(IGraphSerializer element)
	{
		foreach (IGraphSerializer childNode in element.GetChildNodes("animationSet"))
		{
			var nameOfSetTarget = childNode.GetAttribute("target", String.Empty);

			var animationSetDefinition = new AnimationSet(childNode);
			// Sets are keyed by their "target" attribute, not their name. A later definition for a
			// key replaces the stored one only when it is a patch and the stored one is not;
			// otherwise it is dropped.
			if (_animationSets.ContainsKey(nameOfSetTarget) == false)
			{
				_animationSets.Add(nameOfSetTarget, animationSetDefinition);
			}
			else if (!_animationSets[nameOfSetTarget].Patch && animationSetDefinition.Patch)
			{
				RemoveAnimationSet(nameOfSetTarget);
				_animationSets[nameOfSetTarget] = animationSetDefinition;
			}
		}

		// Just in case we did a livereload
		FillupFrames();
	}

	private void RemoveAnimationSet(string name)
	{
		foreach (var item in _animationSets[name].Animations.SelectMany(each => each.Frames))
		{
			SetAnimationFrame value;
			// Only frames indexed as this exact instance are destroyed and unindexed; a same-named
			// frame owned by another set stays.
			if (!_frames.TryGetValue(item.Name, out value) || !ReferenceEquals(value, item))
			{
				continue;
			}
			if (value.Sprite != null)
			{
				UnityEngine.Object.Destroy(value.Sprite);
			}
			value.Sprite = null;
			_frames.Remove(item.Name);
		}
		_animationSets.Remove(name);
	}

	public int AvailableMemory { get { return _availableMemory; } }

	private void ConditionallyRequestAtlas(AnimationSet set)
	{
		foreach (var each in set.AtlasNames)
		{
			ConditionallyRequestAtlas(each);
		}
	}
	private void ConditionallyRequestAtlas(string each)
	{
		if (_requestedAtlasses.Contains(each))
		{
			return;
		}
		_requestedAtlasses.Add(each);
		var res = _resourceManager.GetResourceDefinition(each);
		// An atlas is marked requested even when this check skips loading it, so it is never
		// requested again. Low-memory atlases load regardless of budget, and each load reserves
		// TextureAtlasGuess.
		if (res.lowMem || _availableMemory > 0)
		{
			_availableMemory -= TextureAtlasGuess;
			_resourceManager.LoadResource(each);
		}

	}

	private void FillupFrames()
	{
		foreach (var each in _animationSets
			.Values
			.SelectMany(each => each.Animations)
			.SelectMany(each => each.Frames))
		{
			// The first frame registered under a name wins; later duplicates stay unindexed and
			// never receive a sprite from Handle.
			if (_frames.ContainsKey(each.Name) == false)
			{
				_frames.Add(each.Name, each);
			}
		}
	}

	public IEnumerator Handle(ResourceDefinition def, object data)
	{
		var ab = data as AssetBundle;
		// Unity objects test false when null or destroyed; raw bytes that arrive as a TextAsset
		// become a bundle, and the text asset is released.
		if (!ab)
		{
			var text = (TextAsset)data;
			if (text)
			{
				ab = AssetBundle.CreateFromMemoryImmediate(text.bytes);
				Resources.UnloadAsset(text);
				text = null;
			}
		}
		if(!ab)
		{
			yield break;
		}

		_availableMemory += TextureAtlasGuess;

		var texture = (Texture)ab.LoadAll(typeof(Texture)).First();
		// Cost counts two bytes per pixel divided by 1024 and uses only the first texture, so a
		// 2048×2048 atlas costs 8192.
		var textureSize = (texture.height * texture.width * 2) / 1024;

		if (!def.lowMem && textureSize > _availableMemory)
		{
			// We don't have the space.
			// Get rid of Bundle
			ab.Unload(true);

			//Reclaim space from what we just downloaded
			Resources.UnloadUnusedAssets();
			GC.Collect();
			yield break;
		}
		// We have the space.
		_availableMemory -= textureSize;

		var allSprites = ab.LoadAll(typeof(Sprite)).Cast<Sprite>().ToArray();
		foreach (var each in allSprites)
		{
			if (_frames.ContainsKey(each.name))
			{
				_frames[each.name].Sprite = each;
			}
		}

		yield return null;
	}

	public AnimationSetInstance GetSetInstance(string name)
	{
		var realName = name;
		if (_animationSets.ContainsKey(realName) == false)
		{
			// Falls back to the name without a trailing underscore and digits, so "goblin_12"
			// resolves to "goblin"; if neither key exists the indexer throws KeyNotFoundException.
			realName = Regex.Replace(name, "_\\d*$", string.Empty);
		}
		var result = _animationSets[realName];
		ConditionallyRequestAtlas(result);
		return new AnimationSetInstance(result);
	}

	public bool HasImage(string spriteName)
	{
		return _frames.ContainsKey(spriteName);
	}

	public SetAnimationFrame GetImage(string spriteName)
	{
		// Unknown names throw KeyNotFoundException; HasImage checks first.
		var result = _frames[spriteName];
		ConditionallyRequestAtlas(result);
		return result;
	}

	private void ConditionallyRequestAtlas(SetAnimationFrame setAnimationFrame)
	{
		ConditionallyRequestAtlas(setAnimationFrame.AtlasName);
	}
}
