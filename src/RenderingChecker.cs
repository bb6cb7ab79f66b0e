/*
 * Waits until scene observers report rendered, group by group, then marks the transition kit ready
 * for the next scene. On destroy it unloads the manager's textures and forces a garbage
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

using Quarafen.Game.Transition;
public class RenderingChecker : MonoBehaviour {
	
	public List<BaseObserver> observers;
	public int bundleCount;
	public float delayTime = 0;
	// Use this for initialization
	void Start () {
		if (observers != null && bundleCount > 0)
		{
			StartCoroutine(CheckRenderAll(delayTime, HandleFinishCheck));
		}
	}
	
	void OnDestroy(){
		Debug.Log("RenderingChecker OnDestroy + UnloadTextures()");
		ResourceManager.Instance.UnloadTextures();
		GC.Collect();
	}
	
	void HandleFinishCheck()
	{
		if (TransitionKit.instance != null)
		{
			TransitionKit.instance.readyToNextScene = true;
		}
	}
	
	public IEnumerator CheckRenderAll(float delay, Action actionDelegate)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		
		bool stopCheck = true;
		// Example with 5 observers and bundleCount 2: indices 0-1 must all be rendered, then 2-3,
		// then 4, one check per frame. A null entry never counts, so its group does not pass.
		int size = Mathf.Min(bundleCount, observers.Count);
		int count = 0;
		while(stopCheck)
		{
			int preCount = 0;
			for(int i=count; i<size; i++)
			{
				if (observers[i] != null && observers[i].isRendered)
				{
					preCount++;
				}
			}
			
			if(preCount == size-count)
			{
				count = size;
				size = Mathf.Min(size + bundleCount, observers.Count);
				// The loop ends once the group that reaches the list end has passed.
				if(count >= observers.Count)
					stopCheck = false;
			}
			
			yield return null;
		}
		
		if(actionDelegate != null)
		{
			actionDelegate();
		}
	}
}
