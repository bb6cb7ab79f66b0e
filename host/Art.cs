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

        public static void Register()
        {
            foreach (string name in Collections)
            {
                string collection = name;
                Resources.Register("Collection/" + collection, () => tk2dSpriteCollectionData.CreatePlaceholder(collection));
            }
            Resources.Register("Font/" + Font + " data", () => new tk2dFontData());
        }

        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
