using UnityEngine;

namespace tk2dSpriteAnimatorExtend
{
	/// <summary>
	/// Helpers for releasing cached tk2d assets and restoring a sprite's textures.
	/// </summary>
	public static class tk2dExtend
	{
		public static void DestroyNew(this tk2dSpriteAnimation animation)
		{
			UnityEngine.Object.Destroy(animation);
		}

		public static void DestroyNew(this tk2dSpriteCollectionData collection)
		{
			UnityEngine.Object.Destroy(collection);
		}

		/// <summary>
		/// Puts the sprite's collection textures back after they were unloaded.
		/// </summary>
		public static void ReloadTextures(this tk2dBaseSprite sprite)
		{
			tk2dSpriteCollectionData collection = sprite.Collection;
			if (collection != null && !collection.texturesLoaded) {
				collection.ReloadTextures();
			}
		}
	}
}
