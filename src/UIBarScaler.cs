/*
 * Sets a bar's width in proportion to current/max and darkens its color as that ratio falls. The
 * full width is captured once from the rect, and the pivot is moved to the left edge so the bar
 * shrinks toward the left. With ExecuteAlways, Awake, OnValidate and Update also run in the
 * editor, so inspector values preview live. When a combatant is assigned, its health drives the
 * bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityWrappers.GameMechanics.AI;

[ExecuteAlways]
public class UIBarScaler : MonoBehaviour
{ 
    [SerializeField] private Combatant combatant;

    [Header("Values")]
    [SerializeField] private float currentValue = 1f;
    [SerializeField] private float maxValue = 1f;

    [Header("References")]
    [SerializeField] private RectTransform targetRect;
    [SerializeField] private Graphic targetGraphic; 

    /// <summary>
    /// This is captured only while it is zero or less, so widths later set by Apply are not
    /// mistaken for the full width.
    /// </summary>
    private float maxWidth;

    private void Awake()
    {
        Init();
        Apply();
    }

    private void OnValidate()
    {
        Init();
        Apply();
    }

    private void Init()
    {
        if (targetRect == null)
            targetRect = GetComponent<RectTransform>();

        if (targetGraphic == null)
            targetGraphic = GetComponent<Graphic>();

        if (targetRect != null && maxWidth <= 0f)
        {
            maxWidth = targetRect.rect.width;   
        }
        
        if (targetRect != null)
        {
            targetRect.pivot = new Vector2(0f, 0.5f);
        }
    }

    private void Update() 
    {
        // Health is read every frame, overwriting values set through SetValue or SetValues; a bar
        // with no combatant keeps those values.
        if (combatant == null)
            return;
        currentValue = combatant.CurrentHealth;
        maxValue = combatant.MaxHealth;

        Apply();
    }

    private void Apply()
    {
        if (targetRect == null || maxValue <= 0)
            return;

        // For example, 30 of 120 gives percent 0.25. With maxWidth 200 the width becomes 50, and
        // brightness is Lerp(0.3, 1, 0.25) = 0.475.
        float percent = Mathf.Clamp01(currentValue / maxValue);
        float value = maxWidth * percent;

        // Escala la barra
        targetRect.SetSizeWithCurrentAnchors(
            RectTransform.Axis.Horizontal,
            value
        );

        // Aclarar / oscurecer el color
        if (targetGraphic != null)
        {
            Color c = targetGraphic.color;

            // 1 = normal, 0.3 = oscurecido
            float brightness = Mathf.Lerp(0.3f, 1f, percent);

            // RGB is replaced by a gray level, so any tint is lost; alpha is kept.
            c.r = brightness;
            c.g = brightness;
            c.b = brightness;

            targetGraphic.color = c;
        }
    }

    public void SetValue(float value)
    {
        currentValue = value;
        Apply();
    }

    public void SetMaxValue(float value)
    {
        // The floor of 0.0001 keeps the division in Apply away from zero. Values assigned in
        // Update are not floored, but Apply returns early when max is 0 or below.
        maxValue = Mathf.Max(0.0001f, value);
        Apply();   
    }

    public void SetValues(float current, float max)
    {
        currentValue = current;
        maxValue = Mathf.Max(0.0001f, max);
        Apply();   
    }
}
