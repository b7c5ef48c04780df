/*
 * Swaps the sprite's material while this component is enabled and tints the sprite by attack
 * color. Awake remembers the renderer's default shared material. OnEnable and OnDisable then
 * switch between that default and the replacement material.
 */
using UnityEngine;

public class StandardBlobColorReplacement : MonoBehaviour, IBlobColorHandler, ISerializationCallbackReceiver
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private Material material;
    
    private Material defaultMaterial;

    private void Awake()
    {
        if(spriteRenderer != null)
        {
            // Captured before any swap, so OnDisable can put the original back.
            defaultMaterial = spriteRenderer.sharedMaterial;

            // Awake runs even on a disabled component, so the swap waits for enabled here and is
            // left to OnEnable otherwise.
            if(material != null && enabled)
            {
                spriteRenderer.sharedMaterial = material;
            }
        }
    }

    private void OnEnable()
    {
        if(spriteRenderer != null && material != null)
        {
            spriteRenderer.sharedMaterial = material;
        }
    }

    private void OnDisable()
    {
        if(spriteRenderer != null && defaultMaterial != null)
        {
            spriteRenderer.sharedMaterial = defaultMaterial;
        }
    }

    public void ApplyColor(AttackColor attackableColor)
    {
        if(spriteRenderer != null)
        {
            // ApplyColor changes only the tint, whichever material is active.
            spriteRenderer.color = ColorUtils.AttackColorToColor(attackableColor);
        }
    }

    public void OnBeforeSerialize() { }

    public void OnAfterDeserialize() { }
}
