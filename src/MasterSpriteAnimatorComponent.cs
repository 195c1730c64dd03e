/*
 * Drives many SpriteAnimator components from one shared clock so that they step together at
 * masterFPS. Awake creates the list and registers with the IUpdater service. Each TimedUpdate then
 * turns elapsed time into whole frames for every visible animator. SetAnimation slices a
 * sprite-sheet definition into named animations, registers the animator and starts "idle" at a
 * random frame. RemoveAnimation takes an animator out of the shared list again.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core;
using GalsaNia;
using GalsaNia.Quatatia;

public class MasterSpriteAnimatorComponent : MonoBehaviour, IUpdatable
{

    private List<SpriteAnimator> animators;
    public Material SpriteMaterial;
    public int masterFPS;
    private float timer;
    private float delay;

    void Awake()
    {
        animators = new List<SpriteAnimator>();
        this.SetUpdater(ServiceLocator.Instance.GetService<IUpdater>());
    }

    public void SetUpdater(IUpdater updater)
    {
        updater.AddUpdatable(this);
    }

    public bool TimedUpdate(float dtime)
    {
        UpdateAnimations(dtime);
        return true;
    }

    public void RemoveAnimation(GameObject go)
    {
        // GetComponentInChildren also checks the object itself, which is where AddAnimator puts
        // the animator.
        SpriteAnimator anim = go.GetComponentInChildren<SpriteAnimator>();
        if (anim != null)
        {
            animators.Remove(anim);
        }
    }

    public void SetAnimation(GameObject gameObject, SpriteArrayDefintion definition)
    {
        SpriteAnimator animator = AddAnimator(false, gameObject);

        animator.animations = new SpriteAnimator.Animation[definition.animations.Length];

        // Fallback idle length when no animation is named "idle"; an "idle" entry replaces it with
        // its own frame count.
        int idleframes = definition.frames.Length - 1;
        for (int i = 0; i < definition.animations.Length; i++)
        {
            int s = definition.animations[i].StartFrame;
            int e = definition.animations[i].EndFrame;

            // EndFrame is inclusive: StartFrame 4 and EndFrame 7 skip four sprites and take four,
            // giving frames 4 to 7.
            animator.animations[i] = BuildAnimation(
                definition.animations[i].Name,
                    definition.frames
                        .Skip(s)
                        .Take(e - s + 1)
                        .ToArray()
                );
            if (definition.animations[i].Name == "idle")
            {
                idleframes = e - s + 1;
            }
        }

        animator.playAnimationOnStart = string.Empty;
        // Unity's integer Random.Range excludes the maximum, so with 6 idle frames the start is 0
        // to 5. Animators that share a sheet therefore start out of step.
        int startindex = Random.Range(0, idleframes);
        animator.Play("idle", true, startindex);
    }

    static SpriteAnimator.Animation BuildAnimation(string name, Sprite[] frames)
    {
        if (frames.Length == 0)
        {
            // Only logged; the animation is still built, with an empty frame array.
            Logger.Log("Animation " + name + " has no frames!", LogLevel.Error);
        }
        var anim = new SpriteAnimator.Animation();
        anim.name = name;
        anim.frames = frames;
        return anim;
    }

    /// <summary>
    /// An animator is registered only when it is not already in the list, so calling this twice for
    /// one object never adds a duplicate entry.
    /// </summary>
    private SpriteAnimator AddAnimator(bool flipped, GameObject newGo)
    {
        SpriteAnimator animator = newGo.GetComponent<SpriteAnimator>();
        if (animator == null)
        {
            animator = newGo.AddComponent<SpriteAnimator>();
        }
        if (!animators.Contains(animator))
        {
            animators.Add(animator);
        }
        if (flipped)
        {
            animator.FlipTo(-1);
        }
        return animator;
    }

    private void UpdateAnimations(float dtime)
    {
        // Recomputed on every call, so a change to masterFPS takes effect on the next tick. With
        // masterFPS 12 the delay is about 0.083 s, and a 0.2 s tick from timer 0 yields 2 frames
        // and leaves about 0.033 s for the next call.
        delay = 1f / masterFPS;

        timer += dtime;
        int frames = 0;
        while (timer > delay)
        {
            timer -= delay;
            frames++;
        }

        if (frames > 0)
            foreach (var al in animators)
            {
                // Hidden animators keep their frame, while visible ones jump by all the frames
                // owed at once.
                if (al.IsVisible)
                    al.NextFrame(frames);
            }
    }

    internal void UpdateVisibilities()
    {
        animators.ForEach(each => { each.IsVisible = true; });
    }
}
