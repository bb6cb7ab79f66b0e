/*
 * Unity's Awake and Start forward to the virtual AwakeEvent and StartEvent, which subclasses
 * override to build their visuals and set isRendered.
 */
using UnityEngine;

public class BaseObserver : MonoBehaviour
{
	public string collectionName;
	
	public string sortingName;
	public int sortingOrder;

	public bool isRendered = false;
	public Color color = Color.white;
	public Vector3 spriteScaleRatio = Vector3.one;
	
	
	void Awake()
	{
		AwakeEvent();
	}
	// Use this for initialization
	void Start () {
		StartEvent();
	}
	
	
	public virtual void StartEvent()
	{
		
	}
	
	public virtual void AwakeEvent()
	{
		
	}
}
