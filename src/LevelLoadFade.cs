/*
 * Fades the screen to a texture or colour, loads a scene and fades back, using a temporary object
 * that carries this component and a GUITexture. Either static overload builds that object and
 * starts DoFade on it. DoFade keeps the object alive across the load and deletes it at the end.
 * GameStatus.fade stays true for the whole fade.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Level Load Fade")]
public class LevelLoadFade : MonoBehaviour {

public static void FadeAndLoadLevel (string level, Texture2D fadeTexture, float fadeLength) {
    // A null texture falls back to a plain white fade.
    if (fadeTexture == null) { FadeAndLoadLevel(level, Color.white, fadeLength); return; }

    var fadeObject = new GameObject("Fade");
    fadeObject.AddComponent<LevelLoadFade>();
    fadeObject.AddComponent<GUITexture>();
    fadeObject.transform.position = new Vector3(0.5f, 0.5f, 1000);
    fadeObject.guiTexture.texture = fadeTexture;
    fadeObject.GetComponent<LevelLoadFade>().StartCoroutine(fadeObject.GetComponent<LevelLoadFade>().DoFade(level, fadeLength,false));

}

/// <summary>
/// Builds a one-pixel texture of the colour, which DoFade destroys afterwards; the texture overload
/// passes false so the caller's texture is kept.
/// </summary>
public static void FadeAndLoadLevel (string level, Color color, float fadeLength) {
    var fadeTexture = new Texture2D(1,1);
    fadeTexture.SetPixel(0,0,color);
    fadeTexture.Apply();

    var fadeObject = new GameObject("Fade");
    fadeObject.AddComponent<LevelLoadFade>();
    fadeObject.AddComponent<GUITexture>();
    fadeObject.transform.position = new Vector3(0.5f, 0.5f, 1000);
    fadeObject.guiTexture.texture = fadeTexture;

    // The generated texture must outlive the scene load.
    DontDestroyOnLoad(fadeTexture);
    fadeObject.GetComponent<LevelLoadFade>().StartCoroutine(fadeObject.GetComponent<LevelLoadFade>().DoFade(level, fadeLength, true));
}

public IEnumerator DoFade (string level, float fadeLength, bool destroyTexture) {

    DontDestroyOnLoad(gameObject);
    GameStatus.fade = true;

    Color color = guiTexture.color;
    color.a = 0;
    guiTexture.color = color;
    float time = 0;
    while (time < fadeLength) {
        time += Time.deltaTime;
        color = guiTexture.color;
        // Example: with fadeLength 2, one second in gives alpha 0.5. A fadeLength of zero skips
        // the loop and jumps straight to full cover.
        color.a = Mathf.InverseLerp(0, fadeLength, time);
        guiTexture.color = color;
        yield return null;
    }

    color = guiTexture.color;
    color.a = 1;
    guiTexture.color = color;
    // One frame at full cover is shown before the load.
    yield return null;

    Application.LoadLevel(level);

    time = 0;
    while (time < fadeLength) {
        time += Time.deltaTime;
        color = guiTexture.color;
        // Reversed bounds make alpha fall from 1 to 0 over the same length.
        color.a = Mathf.InverseLerp(fadeLength, 0, time);
        guiTexture.color = color;
        yield return null;
    }

    color = guiTexture.color;
    color.a = 0;
    guiTexture.color = color;

    GameStatus.fade = false;
    yield return null;

    Destroy(gameObject);

    // guiTexture can still be read here because Destroy takes effect only after the current frame.
    if (destroyTexture) Destroy(guiTexture.texture);
}

}
