// A stand-in for the Farseer Unity wrapper's conversions between engine and physics vectors,
// written as extension methods so that both call forms work.
using Microsoft.Xna.Framework;
using UnityEngine;

public static class FSHelper
{
    public static FVector2 Vector3ToFVector2(this Vector3 vector)
    {
        return new FVector2(vector.x, vector.y);
    }

    public static Vector3 FVector2ToVector3(this FVector2 vector)
    {
        return new Vector3(vector.X, vector.Y, 0f);
    }
}
