// A stand-in for the 2D Toolkit's sprite collection, sprite definition and font assets: no pixels;
// every sprite is a blank 1 x 1 world-unit sprite of 32 x 32 texels.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    // [0] is the centre, [1] the size, in world units.
    public Vector3[] boundsData = { Vector3.zero, new Vector3(1f, 1f, 0f) };
    public Vector2 texelSize = new Vector2(1f / 32f, 1f / 32f);
}

public class tk2dSpriteCollectionData : UnityEngine.Object
{
    readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();

    public Texture[] textures = new Texture[0];
    // False after UnloadTextures, until ReloadTextures.
    public bool texturesLoaded = true;

    // A collection with the given name and one blank texture; what the host registers under
    // Collection/<name>.
    public static tk2dSpriteCollectionData CreatePlaceholder(string name)
    {
        tk2dSpriteCollectionData data = new tk2dSpriteCollectionData();
        data.name = name;
        Texture2D texture = new Texture2D(32, 32, TextureFormat.RGBA32, false);
        texture.name = name + " texture";
        data.textures = new Texture[] { texture };
        return data;
    }

    // A name not yet known gets a new blank sprite.
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].name == name)
            {
                return i;
            }
        }
        tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
        definition.name = name;
        definitions.Add(definition);
        return definitions.Count - 1;
    }

    // An id not yet known is filled with blank sprites named "sprite<id>"; a negative id gives null.
    public tk2dSpriteDefinition GetSpriteDefinition(int id)
    {
        if (id < 0)
        {
            return null;
        }
        while (definitions.Count <= id)
        {
            tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
            definition.name = "sprite" + definitions.Count;
            definitions.Add(definition);
        }
        return definitions[id];
    }

    public void UnloadTextures()
    {
        texturesLoaded = false;
    }

    public void ReloadTextures()
    {
        texturesLoaded = true;
    }
}

public class tk2dFontData : UnityEngine.Object
{
}
