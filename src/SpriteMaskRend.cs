/*
 * On Awake, copies the SpriteRenderer's sprite into the SpriteMask on the same object so the mask
 * takes the rendered shape.
 */
using UniSense;
using UnityEngine;

public class SpriteMaskRend : MonoBehaviour
{
    private SpriteMask mask;
    private SpriteRenderer rend;

    private void Awake()
    {
        mask = GetComponent<SpriteMask>();
        rend = GetComponent<SpriteRenderer>();

        mask.sprite = rend.sprite;
    }
}
