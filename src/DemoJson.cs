/*
 * Loads the text resource Text/1 when the on-screen button is pressed, parses it with LitJson into
 * LevelData, and logs the raw text, row and first ground entry.
 */
using Quarafen.Game.Model;
using LitJson;
using UnityEngine;

public class DemoJson : MonoBehaviour
{
    void Start()
    {
    }


    void Update()
    {
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "Test JSON"))
        {
            TextAsset text = (TextAsset)Resources.Load("Text/1", typeof(TextAsset));
            string jsonStr = text.text;
            Debug.Log(jsonStr);
            LevelData level = JsonMapper.ToObject<LevelData>(jsonStr);
            Debug.Log(level.row);
            Debug.Log(level.ground[0]);
        }
    }
}
