/*
 * Scrolls the material's main texture offset each frame by USpeed and VSpeed units per second.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    public float USpeed;
    public float VSpeed;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 Offset;

        Offset = renderer.material.mainTextureOffset;

        Offset = Offset + new Vector2(USpeed * Time.deltaTime,VSpeed * Time.deltaTime);

        // The remainder keeps each component below 1 in size but keeps its sign, so -1.2 becomes
        // -0.2.
        Offset.x = Offset.x % 1;

        Offset.y = Offset.y % 1;

        renderer.material.mainTextureOffset = Offset;   
    }
}
