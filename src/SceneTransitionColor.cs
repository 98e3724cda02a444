/*
 * Blends an object's tint from its starting color toward a target color during a transition, using
 * a UI widget's color if present, otherwise its renderer material.
 */
using UnityEngine;

public class SceneTransitionColor : SceneTransition {
    public Color color = new Color(1, 1, 1, 1);

    private Material originalMaterial;
    private Color originalColor;
    private UIWidget widget;

    public override void PrepareTransition() {
        widget = gameObject.GetComponent<UIWidget>();
        if (widget != null) {
            originalColor = widget.color;
        } else {
            originalMaterial = gameObject.renderer.material;
            originalColor = originalMaterial.color;
            // Tints a copy so the original material stays untouched until EndTransition puts it
            // back.
            gameObject.renderer.material = new Material(originalMaterial);
        }
        base.PrepareTransition();
    }

    public override void EndTransition() {
        // A stored material means preparation took the renderer path.
        if (originalMaterial != null) {
            gameObject.renderer.material = originalMaterial;
        } else {
            widget.color = originalColor;
        }
        base.EndTransition();
    }

    public override void UpdateTransition(float t) {
        // Linear blend: t=0 gives the original color, t=1 the target, and t=0.5 from white to
        // black gives mid gray.
        var color2 = (originalColor * (1 - t)) + (color * t);
        if (originalMaterial) {
            gameObject.renderer.material.color = color2;
        } else {
            widget.color = color2;
        }
    }
}
