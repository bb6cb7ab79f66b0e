using UnityEngine;

public class TestQuad : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Renderer r=GetComponent<Renderer>();
		if(r!=null){
			// Order -1 draws behind UI-layer renderers left at the default 0.
			r.sortingOrder=-1;
			r.sortingLayerName="UI";
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
