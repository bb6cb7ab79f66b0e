/*
 * Loads tk2d sprite collections from Resources by key and caches them. From that cache it builds
 * sprites, sliced and clipped sprites, text meshes and animators on game objects. A loading
 * coroutine must finish a key before the Set methods can find its collection; for an uncached key
 * they return null and change nothing. Progress runs from 0 to 100 and goes to the progress bar
 * and the loadedPercent callback, and the ad-aware loader also waits until Update ends the ad
 * check. Removing a collection queues its textures, which UnloadTextures releases later.
 */
using System;
using System.Collections;
using Quarafen.Game.Level;
using tk2dSpriteAnimatorExtend;
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Each key or name is appended to these prefixes to form the Resources path, so key "Menu"
    /// loads from "Collection/Menu".
    /// </summary>
    private const string PREFIX_COLLECTION_PATH = "Collection/";
    private const string PREFIX_ANIMATION_PATH = "Animation/";
    private const string PREFIX_FONT_PATH = "Font/";
    
    /// <summary>
    /// Progress is kept in percent; the bar gets it divided by this, giving 0 to 1.
    /// </summary>
    public const float MAX_PERCENT = 100f;

    private static ResourceManager _instance;
    /// <summary>
    /// Only when this is set does the manager survive scene loads.
    /// </summary>
    public bool DontDestroy = false;

    private Dictionary<string, tk2dSpriteCollectionData> gameCollections = new Dictionary<string, tk2dSpriteCollectionData>();
	/// <summary>
	/// Animation libraries are cached under the sprite-collection name passed to SetAnimatorSprite,
	/// not under the library name.
	/// </summary>
	private Dictionary<string, tk2dSpriteAnimation> animationCollections = new Dictionary<string, tk2dSpriteAnimation>();

	private IEnumerator _loadingResource;

    /// <summary>
    /// Textures of removed collections wait here until UnloadTextures releases them.
    /// </summary>
    private List<Texture> needRemove = new List<Texture>();

    public Action<int> loadedPercent;
    public Action loadedFinish;
    public Action checkingAds;
    public tk2dUIProgressBar progressBar;

    /// <summary>
    /// Ad-wait state: LoadingJobWithAds resets these fields and Update advances them.
    /// </summary>
    private float totalTimeout = 0f;
    private float adsTime =0f;
    public bool hasAds = false;
    private bool finishCheckAds = false;
    
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
        if (DontDestroy)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Resets the bar and drops the three callbacks, so a later loading run starts without earlier
    /// handlers; the ad-wait state is left as it is.
    /// </summary>
    public void ClearAllEvent()
    {
        if (progressBar != null)
        {
            progressBar.Value = 0f;
        }
        checkingAds = null;
        loadedFinish = null;
        loadedPercent = null;
    }
    
    public static ResourceManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// False when no manager exists; otherwise, whether its game object is active.
    /// </summary>
    public static bool isShow()
    {
        if (_instance == null)
        {
            return false;
        }
        return _instance.gameObject.activeSelf;
    }
    
    /// <summary>
    /// Mutes background music and sound effects before showing the loading object; nothing here
    /// turns them back up.
    /// </summary>
    public void Active()
    {
		Debug.Log ("Resource Manage Active");
        if (SoundKit.instance != null && SoundKit.instance.backgroundSound != null)
        {
            SoundKit.instance.backgroundSound.audioSource.volume = 0f;
        }
        if (SoundKit.instance != null)
        {
            SoundKit.instance.soundEffectVolume = 0f;
        }

        gameObject.SetActive(true);
    }

    public void Deactive()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Runs only while the ad check is open and the object is active. Each frame it calls
        // checkingAds, which can set the public hasAds. The check closes when hasAds is true or
        // when adsTime passes totalTimeout. Before any LoadingJobWithAds call, totalTimeout is 0,
        // so the first frame closes the check.
        if (!finishCheckAds)
        {
            if (checkingAds != null)
            {
                checkingAds();
                if (hasAds)
                {
                    Debug.Log("Has Ads");
                    finishCheckAds = true;
                }
            }
            adsTime += Time.deltaTime;
            // With adsTimeout 3 and frames of about 1/60 s, this passes after about 181 frames,
            // even when checkingAds is null.
            if (adsTime > totalTimeout)
            {
                Debug.Log("TimeOut");
                if (!finishCheckAds)
                {
                    finishCheckAds = true;
                }
            }
        }
    }
    
    /// <summary>
    /// Order: show and mute, reset the ad-wait state, call adsAction, wait delayAdsTime, load each
    /// key, wait for Update to close the ad check, then call loadedFinish.
    /// </summary>
    public IEnumerator LoadingJobWithAds(string[] keyList, float delayTime, Action adsAction, float delayAdsTime, float adsTimeout)
    {
        Active();

        // Reset before the first yield so that Update times this run from zero.
        totalTimeout = adsTimeout;
        adsTime = 0.0f;
        finishCheckAds = false;
        hasAds = false;

        if (adsAction != null)
        {
            adsAction();
        }
        
        if (delayAdsTime > 0)
        {
            yield return new WaitForSeconds(delayAdsTime);
        }
        float percent = 0f;
        int count = 0;
        int lengthOfKey = keyList.Length;
        float updatePercent = 0f;
        float oldPercent = 0f;
        
        while (count < lengthOfKey)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }
            var currentKey = keyList[count];
            Debug.Log("Process Collection ---" + currentKey);
            tk2dSpriteCollectionData _collectionData = null;
            var path = PREFIX_COLLECTION_PATH + currentKey;
			if (!gameCollections.TryGetValue (currentKey, out _collectionData)) {
				ResourceRequest request = Resources.LoadAsync<tk2dSpriteCollectionData> (path);
				// Each key owns an equal slice. With 4 keys a slice is 25, so key index 2 at
				// request progress 0.5 reports 50 + 12.5 = 62.5, passed to loadedPercent as 62.
				var percentOfKey = MAX_PERCENT / lengthOfKey;
				while (!request.isDone) {
					updatePercent = Mathf.Clamp (request.progress * percentOfKey + percent, 0, MAX_PERCENT);
					// Callbacks fire only when the value changes, not on every frame.
					if (oldPercent != updatePercent) {
						oldPercent = updatePercent;
						if (progressBar != null) {
							progressBar.Value = oldPercent / MAX_PERCENT;
						}
						if (loadedPercent != null) {
							loadedPercent ((int)oldPercent);
						}
					}
					yield return null;
				}
				_collectionData = request.asset as tk2dSpriteCollectionData;
				if (_collectionData != null) {
					// If the key was added while this request was pending, the entry already there
					// is kept.
					if (!gameCollections.ContainsKey (currentKey)) {
						Debug.Log ("Add Collection ---" + currentKey);
						gameCollections.Add (currentKey, _collectionData);
					} else {
						_collectionData = null;
					}
				}
				// Percent after the key at index count: with 3 keys it goes 33.3, 66.7, then 100.
				percent = MAX_PERCENT * (count + 1) / lengthOfKey;
            }
            else
            {
                Debug.Log("Exist Collection ---" + currentKey);
                percent = MAX_PERCENT * (count + 1) / lengthOfKey;
            }
            
            // Both branches count one slice, even for a key whose asset failed to load, so percent
            // is exactly 100 after the last key.
            updatePercent = Mathf.Clamp(percent, 0, MAX_PERCENT);
            if (oldPercent != updatePercent)
            {
                oldPercent = updatePercent;
                if (progressBar != null)
                {
                    progressBar.Value = oldPercent / MAX_PERCENT;
                }
                if (loadedPercent != null)
                {
                    loadedPercent((int)oldPercent);
                }
            }
            count++;
            yield return null;
        }   
        // Loading can end before the ad check does; the coroutine then waits frame by frame until
        // Update sets finishCheckAds.
        while (!finishCheckAds)
        {
            yield return null;
        }
        // With an empty key list updatePercent stays 0, so loadedFinish is not called.
        if (updatePercent >= MAX_PERCENT && loadedFinish != null)
        {
            loadedFinish();
        }
    }

    /// <summary>
    /// Runs the same loading loop without the ad wait. loadedFinish is called inside the loop,
    /// which happens only after the last key, because only then does percent reach 100. An empty
    /// key list calls nothing.
    /// </summary>
    public IEnumerator LoadingJob(string[] keyList, float delayTime)
    {
        Active();

        float percent = 0f;
        int count = 0;
        int lengthOfKey = keyList.Length;
        float updatePercent = 0f;
        float oldPercent = 0f;
        while (count < lengthOfKey)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }
            var currentKey = keyList[count];
            Debug.Log("Process Collection ---" + currentKey);
            tk2dSpriteCollectionData _collectionData = null;
            var path = PREFIX_COLLECTION_PATH + currentKey;
            if (!gameCollections.TryGetValue(currentKey, out _collectionData))
            {
                ResourceRequest request = Resources.LoadAsync<tk2dSpriteCollectionData>(path);
                var percentOfKey = MAX_PERCENT / lengthOfKey;
                while (!request.isDone)
                {
                    updatePercent = Mathf.Clamp(request.progress * percentOfKey + percent, 0, MAX_PERCENT);
                    if (oldPercent != updatePercent)
                    {
                        oldPercent = updatePercent;
                        if (progressBar != null)
                        {
                            progressBar.Value = oldPercent / MAX_PERCENT;
                        }
                        if (loadedPercent != null)
                        {
                            loadedPercent((int)oldPercent);
                        }
                    }
                    yield return null;
                }
                _collectionData = request.asset as tk2dSpriteCollectionData;
                if (_collectionData != null)
                {
                    if (!gameCollections.ContainsKey(currentKey))
                    {
                        Debug.Log("Add Collection ---" + currentKey);
                        gameCollections.Add(currentKey, _collectionData);
                    }
                    else
                    {
                        _collectionData = null;
                    }
                }
                percent = MAX_PERCENT * (count + 1) / lengthOfKey;
            }
            else
            {
                Debug.Log("Exist Collection ---" + currentKey);
                percent = MAX_PERCENT * (count + 1) / lengthOfKey;
            }

            updatePercent = Mathf.Clamp(percent, 0, MAX_PERCENT);
            if (oldPercent != updatePercent)
            {
                oldPercent = updatePercent;
                if (progressBar != null)
                {
                    progressBar.Value = oldPercent / MAX_PERCENT;
                }
                if (loadedPercent != null)
                {
                    loadedPercent((int)oldPercent);
                }
            }
            if (updatePercent >= MAX_PERCENT && loadedFinish != null)
            {
                loadedFinish();
            }
            count++;
            yield return null;
        }
    }

    

    /// <summary>
    /// Uses the cached collection named nameCollection; if it is missing or null, returns null and
    /// leaves the object unchanged. An existing sprite is switched to nameSprite, otherwise one is
    /// added. Its textures are then reloaded, its scale is set and finishAddDelegate is called.
    /// </summary>
    public tk2dSprite SetSprite(GameObject pGameObject, string nameCollection, string nameSprite, Vector3 scale, Action finishAddDelegate)
    {
        tk2dSprite returnValue = null;

        tk2dSpriteCollectionData gameCollection;
        if (gameCollections.TryGetValue(nameCollection, out gameCollection) && gameCollection != null)
        {

            returnValue = pGameObject.GetComponent<tk2dSprite>();
            if (returnValue != null)
            {
                returnValue.SetSprite(gameCollection, nameSprite);
            }
            else
            {
                tk2dSprite.AddComponent(pGameObject, gameCollection, nameSprite);
                returnValue = pGameObject.GetComponent<tk2dSprite>();
            }
            returnValue.ReloadTextures();
            returnValue.scale = scale;
            if (finishAddDelegate != null)
            {
                finishAddDelegate();
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Follows the same steps as SetSprite, for a sliced sprite.
    /// </summary>
    public tk2dSlicedSprite SetSlicedSprite(GameObject pGameObject, string nameCollection, string nameSprite, Vector3 scale, Action finishAddDelegate)
    {
        tk2dSlicedSprite returnValue = null;
        tk2dSpriteCollectionData gameCollection;
        if (gameCollections.TryGetValue(nameCollection, out gameCollection) && gameCollection != null)
        {

            returnValue = pGameObject.GetComponent<tk2dSlicedSprite>();
            if (returnValue != null)
            {
                returnValue.SetSprite(gameCollection, nameSprite);
            }
            else
            {
                tk2dBaseSprite.AddComponent<tk2dSlicedSprite>(pGameObject, gameCollection, nameSprite);
                returnValue = pGameObject.GetComponent<tk2dSlicedSprite>();
            }
            returnValue.ReloadTextures();
            returnValue.scale = scale;

            if (finishAddDelegate != null)
            {
                finishAddDelegate();
            }

        }
        return returnValue;
    }
    /// <summary>
    /// Follows the same steps as SetSprite, for a clipped sprite.
    /// </summary>
    public tk2dClippedSprite SetClippedSprite(GameObject pGameObject, string nameCollection, string nameSprite, Vector3 scale, Action finishAddDelegate)
    {
        tk2dClippedSprite returnValue = null;
        tk2dSpriteCollectionData gameCollection;
        if (gameCollections.TryGetValue(nameCollection, out gameCollection) && gameCollection != null)
        {

            returnValue = pGameObject.GetComponent<tk2dClippedSprite>();
            if (returnValue != null)
            {
                returnValue.SetSprite(gameCollection, nameSprite);
            }
            else
            {
                tk2dBaseSprite.AddComponent<tk2dClippedSprite>(pGameObject, gameCollection, nameSprite);
                returnValue = pGameObject.GetComponent<tk2dClippedSprite>();
            }
            returnValue.ReloadTextures();
            returnValue.scale = scale;

            if (finishAddDelegate != null)
            {
                finishAddDelegate();
            }

        }


        return returnValue;
    }

    /// <summary>
    /// The collection only gates the call. If nameCollection is cached, a text mesh is found or
    /// added and given the font loaded synchronously from "Font/" + fontName + " data". If that
    /// font is missing, the component stays without a font and its scale is not set.
    /// </summary>
    public tk2dTextMesh SetTextMesh(GameObject pGameObject, string nameCollection, string fontName, Vector3 scale, Action finishAddDelegate)
    {
        tk2dTextMesh returnValue = null;

        tk2dSpriteCollectionData gameCollection = null;

        // find collection
        string realFontName = PREFIX_FONT_PATH + fontName + " data";
        if (gameCollections.TryGetValue(nameCollection, out gameCollection))
        {
            returnValue = pGameObject.GetComponent<tk2dTextMesh>();
            if (returnValue == null)
            {
                returnValue = pGameObject.AddComponent<tk2dTextMesh>();
            }

            // find font data
            tk2dFontData gameFont = Resources.Load<tk2dFontData>(realFontName);



            if (gameFont != null)
            {
                returnValue.font = gameFont;
                returnValue.scale = scale;

            }
            else
            {
                Debug.Log("Can't find " + fontName);
            }
            if (finishAddDelegate != null)
            {

            }
        }

        return returnValue;
    }

    /// <summary>
    /// A tk2d sprite of any type takes precedence over a text mesh; an object with neither is left
    /// alone.
    /// </summary>
    public static void SetSortingLayer(GameObject pGameObject, string name, int order)
    {
        tk2dBaseSprite sprite = pGameObject.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.renderer.sortingLayerName = name;
            sprite.renderer.sortingOrder = order;
        }
        else
        {
            tk2dTextMesh textMesh = pGameObject.GetComponent<tk2dTextMesh>();
            if (textMesh != null)
            {
                textMesh.renderer.sortingLayerName = name;
                textMesh.renderer.sortingOrder = order;
            }
        }
    }

    /// <summary>
    /// Destroys the animation library and the sprite collection cached under key and drops both
    /// entries. The collection's textures are queued before the collection is destroyed, for
    /// UnloadTextures to release. An unknown key does nothing.
    /// </summary>
    public void RemoveCollection(string key)
    {
        tk2dSpriteAnimation anim;
		if (animationCollections.TryGetValue (key, out anim)) {
			if (anim != null) {
				anim.DestroyNew ();
				anim = null;
			}

			animationCollections.Remove (key);
			Debug.Log ("Remove Animation: " + key);
		}
        tk2dSpriteCollectionData gameCollection;
        if (gameCollections.TryGetValue(key, out gameCollection))
        {
			if (gameCollection != null) {
				needRemove.AddRange(gameCollection.textures);
                gameCollection.DestroyNew();
			}
			gameCollections.Remove(key);
            Debug.Log("Remove Collection: " + key);
        }  
    }

    /// <summary>
    /// Applies the single-key removal to each key in turn.
    /// </summary>
    public void RemoveCollection(string[] keys)
    {
		for (var i = 0; i < keys.Length; i++) {
			tk2dSpriteAnimation anim;
			if (animationCollections.TryGetValue (keys[i], out anim)) {
				if (anim != null) {
					anim.DestroyNew ();
					anim = null;
				}

				animationCollections.Remove (keys[i]);
				Debug.Log ("Remove Animation: " + keys[i]);
			}
			tk2dSpriteCollectionData gameCollection;
			if (gameCollections.TryGetValue (keys[i], out gameCollection)) {
				if (gameCollection != null) {
					needRemove.AddRange(gameCollection.textures);
					gameCollection.DestroyNew ();
				}
				gameCollections.Remove (keys[i]);
				Debug.Log ("RemoveCollection: " + keys[i]);
			}
        }
    }
    
    

  	/// <summary>
  	/// Returns the animator on pGameObject, or null when the collection is not cached or the
  	/// library did not load. The library is cached under pSpriteCollection, so a later call with
  	/// the same collection and another pNameAnimLib gets the first library back.
  	/// </summary>
  	public tk2dSpriteAnimator SetAnimatorSprite (GameObject pGameObject, string pSpriteCollection, string pNameAnimLib, string pNameClip) {
		var path = PREFIX_ANIMATION_PATH + pNameAnimLib;
		tk2dSpriteCollectionData gameCollection;
		tk2dSpriteAnimation anim;
		if (!animationCollections.TryGetValue (pSpriteCollection, out anim)) {
			anim = Resources.Load<tk2dSpriteAnimation> (path);
			if (!animationCollections.ContainsKey (pSpriteCollection)) {
				animationCollections.Add (pSpriteCollection, anim);
			}
		}

  		if (gameCollections.TryGetValue (pSpriteCollection, out gameCollection) && anim != null) {
			// A sprite component is ensured before the animator is touched.
			tk2dSprite sprite = pGameObject.GetComponent<tk2dSprite> ();
  			if (sprite == null) {
				sprite = pGameObject.AddComponent<tk2dSprite>();
  			}
			tk2dSpriteAnimator animator = pGameObject.GetComponent<tk2dSpriteAnimator> ();
			if (animator == null) {
				tk2dSpriteAnimator.AddComponent (pGameObject, gameCollection, anim, pNameClip);
			} else {
				var clipId = anim.GetClipIdByName (pNameClip);
				var clip = anim.clips [clipId];
				animator.Library = anim;
				// Only the first frame is checked; if its collection is unset, every frame of the
				// clip is pointed at the cached collection. This edits the clip inside the loaded
				// library, so the change holds for later users too.
				if (clip.frames[0].spriteCollection == null) {
					Debug.Log ("NUll HEHE sprite collection in tk2dAnimation");
					var numberOfFrame = clip.frames.Length;
					for (var i = 0; i < numberOfFrame; i++) {
						clip.frames[i].spriteCollection = gameCollection;
					}
				}
				// The clip becomes the default and its first frame is shown at once.
				animator.DefaultClipId = clipId;
				animator.SetSprite(clip.frames[0].spriteCollection, clip.frames[0].spriteId);
			}

            return pGameObject.GetComponent<tk2dSpriteAnimator>();
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown key.
    /// </summary>
    public tk2dSpriteCollectionData GetCollection(string key)
    {
        tk2dSpriteCollectionData gameCollection = null;
        if (gameCollections.TryGetValue(key, out gameCollection))
        {
            return gameCollection;
        }
        return null;
    }

    public void UnloadTextures()
    {
        Debug.Log("needRemove.Count: " + needRemove.Count);
        // Drains the queue front to back, releasing each non-null texture through
        // Resources.UnloadAsset; the list is empty afterwards.
        while (needRemove.Count > 0)
        {
            Texture tex = needRemove[0];
            if (tex != null)
            {
                Debug.Log("UnloadAsset item: " + tex.name);
                Resources.UnloadAsset(tex);
            }
            else
            {
                Debug.Log("item null");
            }
            tex = null;
            needRemove.RemoveAt(0);
        }
        Debug.Log("Finish unload textures");
    }

    void OnDestroy()
    {
        // Unloads the textures of every cached collection and empties the cache; cached animation
        // libraries are not touched here.
        foreach (tk2dSpriteCollectionData data in gameCollections.Values)
        {
            if (data != null)
            {
                data.UnloadTextures();
            }
        }
        gameCollections.Clear();
    }
}
