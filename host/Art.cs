// Placeholder art: blank sprite collections (any sprite name gives a blank sprite), fonts and
// silent sound clips, registered as the assets the scripts load by path.
using UnityEngine;

namespace Host
{
    public static class Art
    {
        public static readonly string[] Collections =
        {
            "MainCollection", "GameCollection", "FontCollection", "PlayerCollection", "Player2Collection"
        };

        public const string Font = "GameFont";
        public const string Animations = "Game";

        // The clips the scripts and the prefabs ask for by name. The loader caches one library per
        // sprite collection, so every library holds them all.
        static readonly string[] Clips =
        {
            "Fire_Door_Close", "Fire_Door_Open", "Water_Door_Close", "Water_Door_Open", "Exit", "Dead", "Wind"
        };

        public static void Register()
        {
            foreach (string name in Collections)
            {
                string collection = name;
                Resources.Register("Collection/" + collection, () => tk2dSpriteCollectionData.CreatePlaceholder(collection));
            }
            Resources.Register("Font/" + Font + " data", () => new tk2dFontData());
            Resources.Register("Animation/" + Animations, Animation);
        }

        static tk2dSpriteAnimation Animation()
        {
            tk2dSpriteAnimation animation = new tk2dSpriteAnimation();
            animation.clips = new tk2dSpriteAnimationClip[Clips.Length];
            for (int i = 0; i < Clips.Length; i++)
            {
                tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
                clip.name = Clips[i];
                clip.fps = 12f;
                clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
                clip.frames = new tk2dSpriteAnimationFrame[4];
                for (int f = 0; f < clip.frames.Length; f++)
                {
                    clip.frames[f] = new tk2dSpriteAnimationFrame();
                    clip.frames[f].spriteId = f;
                }
                animation.clips[i] = clip;
            }
            return animation;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
