/*
 * Scrolls the renderer's main texture vertically at speed per second, wrapping the offset into
 * 0..1, on this renderer's own material instance.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
    public float speed = 0.1f;

    Material material;

    void Start()
    {
        material = GetComponent<Renderer>().material;
    }

    void Update()
    {
        var offset = material.mainTextureOffset;
        offset.y = Mathf.Repeat(offset.y + speed * Time.deltaTime, 1f);
        material.mainTextureOffset = offset;
    }
}
