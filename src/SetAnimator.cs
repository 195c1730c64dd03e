/*
 * Plays a named animation set on the object's SpriteRenderer. Start fetches an
 * AnimationSetInstance for SpriteName from the AnimationRepository. Update then advances it by the
 * frame time and copies its current sprite across.
 */
using GalsaNia.Core.Service;
using UnityEngine;
using GalsaNia.Core.Application;

[RequireComponent (typeof(SpriteRenderer))]
public class SetAnimator : MonoBehaviour  {
		
    private SpriteRenderer _spriteRenderer;
    private string _spriteName;
    private AnimationSetInstance _animation;
    public string SpriteName { 
        get { return _spriteName; } 
        set { 
            _spriteName = value; 
        } 
    }

    /// <summary>
    /// These pass straight to the fetched instance, so they can be used only after Start has run.
    /// </summary>
    public string ForceAnimation {
      get{
        return _animation.ForceAnimation;
      }
      set{
        _animation.ForceAnimation = value;
      }
    }

    public bool AnimationFinished {
      get{
        return _animation.AnimationFinished;
      }
    }

    public bool LoopAnimation {
      get{
        return _animation.LoopAnimation;
      }
      set{
        _animation.LoopAnimation = value;
      }
    }

    // Use this for initialization
    public void Start ()
    {
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        _animation = ServiceLocator.Instance.GetService<AnimationRepository>().GetSetInstance(_spriteName);
    }
		
    // Update is called once per frame
    public void Update () {
      // A forced animation that has finished stops advancing, which leaves its last sprite on
      // screen.
      if(this.ForceAnimation != null && _animation.AnimationFinished){
        return;
      }
      
        _animation.Advance(Time.deltaTime); 
        if(_spriteRenderer.sprite != _animation.Sprite){
            _spriteRenderer.sprite = _animation.Sprite;
        } 
    }
}
