/*
 * Adapts Unity's legacy Animation component, found on this object or a child, to the IAnimator
 * interface. Play maps every walk_ variant to one walk clip and starts the clip only if it is not
 * already running. Direction rotates the animation's transform to face the given vector.
 */
using UnityEngine;
using GalsaNia.Core.Utils;

public class LegacyAnimator : MonoBehaviour, GalsaNia.Quatatia.Park.IAnimator
{	
	private Animation _animator;
	private Vector3 _direction;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public bool IsPlaying( string animationName )
	{
		return false;
	}
	
	public void Play( string animationName, bool loop = true, int startFrame = 0 )
	{
		if (animationName.StartsWith("walk_"))
		{
			animationName = "walk";
		}
		
		if (Animation && !Animation.IsPlaying(animationName))
		{
			Logger.Log ("Playing Legacy animation " + animationName);
			Animation.Play(animationName);
		}
	}
	
	private Animation Animation
	{
		get
		{
			// The lookup result is cached once found; while none exists, each access searches the
			// children again.
			if (_animator == null)
			{
				_animator = GetComponentInChildren<Animation>();
			}
			
			return _animator;
		}
	}
	
	public Vector3 Direction
	{
		get
		{
			return _direction;
		}
		set
		{
			if (Animation)
			{
				Animation.transform.localRotation = Quaternion.LookRotation(value);
			}
			_direction = value;
		}
	}
		
}
