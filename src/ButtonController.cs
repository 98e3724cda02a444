/*
 * Adds tinting and an enabled state to a UIButtonMessage button. On press the target widgets are
 * multiplied by a grey highlight, and on release their colours are put back. While disabled they
 * are multiplied by a darker grey and clicks are not forwarded. Targets default to every UIWidget
 * among the children, and the first sprite and label found become Background and TextLabel.
 * Original colours are captured on the first tint and reused until ForgetOrigonalColors clears
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(BoxCollider))]
public class ButtonController : UIButtonMessage
{
    public UIWidget[] targets;
    private Color[] originalTargetsColor;
    private bool hasOriginalColors = false;

    public AudioClip pressSound;

    /// <summary>
    /// Tints multiply the original colour: the highlight keeps 155/255 (about 61%) of each channel,
    /// the disabled tint 75/255 (about 29%), and alpha is unchanged.
    /// </summary>
    private Color highlightColor = new Color(155.0f/255.0f, 155.0f/255.0f, 155.0f/255.0f, 255.0f/255.0f);
    private Color disableColor = new Color(75.0f / 255.0f, 75.0f / 255.0f, 75.0f / 255.0f, 255.0f / 255.0f);

    UILabel textLabel = null;
    UISprite background = null;

    bool convenienceSetup;


    public UILabel TextLabel { get { SetupConvenienceVariables(); return textLabel; } }
    public UISprite Background { get { SetupConvenienceVariables(); return background; } }

    void Awake()
    {
        SetupConvenienceVariables();
        // Reapplies the disabled tint if Enable(false) ran before Awake, when SetColor could not
        // yet act.
        if (!buttonEnable) SetColor(disableColor);
    }

    bool buttonEnable = true;

    public void Enable(bool enable){
        buttonEnable = enable;
        
        if (buttonEnable)
        {
            SetOriginalColor();
        }else{
            SetColor(disableColor);
        }
    }

    void SetupConvenienceVariables()
    {
        // Runs only once; the TextLabel and Background getters call it so they work even before
        // Awake.
        if (convenienceSetup) return;
        convenienceSetup = true;

        if (targets == null || targets.Length == 0)
        {
            List<UIWidget> list = new List<UIWidget>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) list.Add(w);
            targets = list.ToArray();
        }

        // Only sized here; the first SetColor fills it in.
        originalTargetsColor = new Color[targets.Length];

        for (int i = 0, imax = targets.Length; i < imax; ++i) {

            // Keeps the first UISprite and the first UILabel in target order.
            if ((targets[i] as UISprite) != null && background == null)
            {
                background = targets[i] as UISprite;
            }

            if ((targets[i] as UILabel) != null && textLabel == null)
            {
                textLabel = targets[i] as UILabel;
            }
        }
    }

    void OnPress (bool pressed){
        if (buttonEnable){
		    // Ignored while disabled, so press feedback never overwrites the disabled tint.
		    if (pressed) SetColor(highlightColor);
		    else SetOriginalColor();
        }
    }

    void OnPressHint (bool pressed){
        OnPress(pressed);
    }

    void SetColor(Color color)
    {
        // Before setup the colour array does not exist, so tinting is skipped.
        if (!convenienceSetup) return;
        // Originals are captured only on the first tint, so colours set later are lost on restore
        // unless ForgetOrigonalColors is called first.
        if (!hasOriginalColors)
        {
            hasOriginalColors = true;

            for (int i = 0, imax = targets.Length; i < imax; ++i)
            {
                originalTargetsColor[i] = GetWidgetColor(targets[i]);
            }
        }

        for (int i = 0, imax = targets.Length; i < imax; ++i)
        {
            // Example: a white widget under the highlight becomes (155,155,155)/255, and a pure
            // red one becomes (155,0,0)/255.
            SetWidgetColor(targets[i], color * originalTargetsColor[i]);
        }
    }

    void SetOriginalColor()
    {
        // Nothing has been tinted yet, so the current colours are already the originals.
        if (!hasOriginalColors) return;

        for (int i = 0, imax = targets.Length; i < imax; ++i)
        {
            SetWidgetColor(targets[i], originalTargetsColor[i]);
        }
    }

    void SetWidgetColor(UIWidget widget, Color color)
    {
        UITexture ut = widget as UITexture;
        // A UITexture whose material has _Color is tinted through its material rather than the
        // widget colour.
        if (ut != null && ut.material.HasProperty("_Color"))
        {
            ut.material.color = color;
        }
        else
        {
            widget.color = color;
        }
    }

    Color GetWidgetColor(UIWidget widget)
    {
        UITexture ut = widget as UITexture;
        if (ut != null && ut.material.HasProperty("_Color"))
        {
            return ut.material.color;
        }
        return widget.color;
    }



    /// <summary>
    /// Disabled buttons send nothing.
    /// </summary>
    void OnClick()
    {
        if (buttonEnable)
        {
            Send();
        }
    }

    public void ForgetOrigonalColors()
    {
        hasOriginalColors = false;
    }

    /// <summary>
    /// Takes effect the next time the disabled tint is applied; an already disabled button keeps
    /// its old tint until Enable(false) runs again.
    /// </summary>
    public void SetDisabledColor(Color disabledColor)
    {
        disableColor = disabledColor;
    }
}
