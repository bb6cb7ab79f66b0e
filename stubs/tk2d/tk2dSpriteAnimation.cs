// A stand-in for the 2D Toolkit's sprite animation library and animator: clips are lists of sprites
// shown at fps frames per game second; the animator keeps its clip and playing state and sets the
// sprite of the tk2dBaseSprite on its object. Nothing is drawn.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    // Null until bound to a collection (ResourceManager binds the cached one).
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : UnityEngine.Object
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    // -1 when missing.
    public int GetClipIdByName(string name)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] != null && clips[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] tk2dSpriteAnimation library;
    [SerializeField] int defaultClipId;

    tk2dSpriteAnimationClip currentClip;
    bool playing;
    float clipTime;
    int currentFrame;

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    public int DefaultClipId
    {
        get { return defaultClipId; }
        set { defaultClipId = value; }
    }

    public tk2dSpriteAnimationClip DefaultClip { get { return ClipById(defaultClipId); } }
    public bool Playing { get { return playing; } }
    public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

    // Adds a tk2dSprite when the object has no sprite. Frames without a collection are bound to
    // spriteCollection (in the library itself); the sprite shows the clip's first frame.
    public static tk2dSpriteAnimator AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, tk2dSpriteAnimation anim, string clipName)
    {
        tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
        if (sprite == null)
        {
            sprite = go.AddComponent<tk2dSprite>();
        }
        tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
        animator.Library = anim;
        int clipId = anim != null ? anim.GetClipIdByName(clipName) : -1;
        tk2dSpriteAnimationClip clip = animator.ClipById(clipId);
        if (clip == null)
        {
            Debug.Log("tk2dSpriteAnimator: no clip named " + clipName);
            sprite.SetSprite(spriteCollection, 0);
            return animator;
        }
        animator.DefaultClipId = clipId;
        foreach (tk2dSpriteAnimationFrame frame in clip.frames)
        {
            if (frame.spriteCollection == null)
            {
                frame.spriteCollection = spriteCollection;
            }
        }
        if (clip.frames.Length > 0)
        {
            sprite.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);
        }
        return animator;
    }

    public int GetClipIdByName(string name)
    {
        return library != null ? library.GetClipIdByName(name) : -1;
    }

    public bool IsPlaying(string name)
    {
        return playing && currentClip != null && currentClip.name == name;
    }

    public void SetSprite(tk2dSpriteCollectionData spriteCollection, int spriteId)
    {
        tk2dBaseSprite sprite = Sprite;
        if (sprite != null)
        {
            sprite.SetSprite(spriteCollection, spriteId);
        }
    }

    // Plays the default clip from its first frame.
    public void Play()
    {
        Play(DefaultClip);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null)
        {
            return;
        }
        currentClip = clip;
        clipTime = 0f;
        playing = true;
        ShowFrame(0);
    }

    // Stops and shows the current clip's first frame.
    public void StopAndResetFrame()
    {
        playing = false;
        clipTime = 0f;
        if (currentClip != null)
        {
            ShowFrame(0);
        }
    }

    void Update()
    {
        if (!playing || currentClip == null || currentClip.frames.Length == 0 || currentClip.fps <= 0f)
        {
            return;
        }
        clipTime += Time.deltaTime;
        int frame = (int)(clipTime * currentClip.fps);
        int count = currentClip.frames.Length;
        if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
        {
            if (frame >= count)
            {
                frame = count - 1;
                playing = false;
            }
        }
        else
        {
            frame %= count;
        }
        if (frame != currentFrame)
        {
            ShowFrame(frame);
        }
    }

    void ShowFrame(int frame)
    {
        currentFrame = frame;
        if (frame < currentClip.frames.Length)
        {
            tk2dSpriteAnimationFrame f = currentClip.frames[frame];
            SetSprite(f.spriteCollection, f.spriteId);
        }
    }

    tk2dSpriteAnimationClip ClipById(int id)
    {
        if (library == null || id < 0 || id >= library.clips.Length)
        {
            return null;
        }
        return library.clips[id];
    }
}
