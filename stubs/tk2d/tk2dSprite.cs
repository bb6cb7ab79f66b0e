// A stand-in for the 2D Toolkit's sprite components (plain, sliced, clipped): they keep their
// collection, sprite, colour, scale and shape; nothing is drawn.
using UnityEngine;

/// <summary>
/// Sprites keep a collection and an id as plain data, which CurrentSprite looks up in the
/// collection. SetSprite uses the current collection when given null and fails when there is none;
/// the id overload also fails on a negative id and calls GetSpriteDefinition, so blank entries up
/// to that id exist at once.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        MiddleCenter
    }

    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;

    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public tk2dSpriteCollectionData Collection { get { return collection; } }

    // Null while the sprite has no collection.
    public tk2dSpriteDefinition CurrentSprite { get { return GetCurrentSpriteDef(); } }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return collection != null ? collection.GetSpriteDefinition(_spriteId) : null;
    }

    // A null collection keeps the current one. Any name is found (see GetSpriteIdByName).
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        tk2dSpriteCollectionData target = newCollection != null ? newCollection : collection;
        if (target == null)
        {
            return false;
        }
        collection = target;
        _spriteId = target.GetSpriteIdByName(spriteName);
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        tk2dSpriteCollectionData target = newCollection != null ? newCollection : collection;
        if (target == null || newSpriteId < 0)
        {
            return false;
        }
        collection = target;
        _spriteId = newSpriteId;
        target.GetSpriteDefinition(newSpriteId);
        return true;
    }

    public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName) where T : tk2dBaseSprite
    {
        T sprite = go.AddComponent<T>();
        sprite.SetSprite(spriteCollection, spriteName);
        return sprite;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName)
    {
        return AddComponent<tk2dSprite>(go, spriteCollection, spriteName);
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    // In pixels.
    public Vector2 dimensions = new Vector2(32f, 32f);
    public Anchor anchor = Anchor.LowerLeft;
    // In the sprite's local units.
    public float borderLeft;
    public float borderRight;
    public float borderTop;
    public float borderBottom;
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] Rect clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return clipRect; }
        set { clipRect = value; }
    }
}
