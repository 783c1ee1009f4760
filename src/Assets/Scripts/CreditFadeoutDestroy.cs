/*
 * Fades the object's material alpha every frame and destroys the object once the alpha reaches
 * zero.
 */
using UnityEngine;

public class CreditFadeoutDestroy : MonoBehaviour
{
    private Renderer _renderer;
    void Update()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
        }
        if (_renderer != null)
        {
            Color col = _renderer.material.color;
            // Alpha drops by 0.2 per second, so a fully opaque material is gone after five
            // seconds.
            col.a -= Time.deltaTime * 0.2f;
            _renderer.material.color = col;
            if (col.a <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
