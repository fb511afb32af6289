/*
 * Scrolls the `_MainTex` texture offset of this object's material each frame, moving `speedX` and
 * `speedY` UV units per second.
 */
using UnityEngine;

public class TextureUVScroller : MonoBehaviour
{
    public float speedY = 0.5f;
    public float speedX = 0.5f;
    public Material targetMaterial;
    float timeWentY;
    float timeWentX;
    Vector2 texOffset;

    private void Start() {
        // This replaces the inspector-assigned material with the renderer's own instance of its
        // material.
        targetMaterial = GetComponent<Renderer>().material;
    }

    void Update() {
        // The offsets keep growing without wrapping; at 0.5 they reach 1 after two seconds.
        timeWentY += (Time.deltaTime * speedY);
        timeWentX += (Time.deltaTime * speedX);
        texOffset = new Vector2(timeWentX, timeWentY);
        targetMaterial.SetTextureOffset("_MainTex", texOffset);
    }    
}
