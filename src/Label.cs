/*
 * Wraps a sprite font so that text written through the Text property is cased by the display mode,
 * then reformatted by TextFormat, and optionally shrunk to fit a box. Awake caches the font and
 * its starting scale, which SetText restores before measuring, so repeated calls do not keep
 * shrinking the text. FormatText is static and returns its input unchanged when parsing fails or
 * the format is Default.
 */
using UnityEngine;
using System;
using System.Globalization;

[ExecuteInEditMode]
public class Label : MonoBehaviour {

    public exSpriteFont spriteFont;
    public TextDisplayMode textDisplayMode;

    /// <summary>
    /// Box, in the label's units before its own transform scale, that the rendered text must fit
    /// when scaleToArea is set.
    /// </summary>
    public Vector2 limitBoxSize = new Vector2(20, 10);

    public TextFormat textFormat = TextFormat.Default;
    public bool scaleToArea;

    /// <summary>
    /// Font scale taken in Awake; if it is zero, the next scaled SetText reads it again.
    /// </summary>
    private Vector2 startScale;

    public enum TextFormat
    {
        Default,
        Time,
        Currency,
        Int,
        Float,
        IntCommaSeparated
    }

    #region Properties
    public String Text {
        get {
            return spriteFont.text;
        }
        set {
            SetText (value);
        }
    }

    public exSpriteFont SpriteFont {
        get {
            if (spriteFont == null) {
                spriteFont = GetComponent<exSpriteFont>();
            }
            return spriteFont;
        }
    }
    #endregion

    protected virtual void Awake() {
        spriteFont = GetComponent<exSpriteFont> ();
        startScale = SpriteFont.scale;
    }

    protected virtual void SetText (string text) {
        SpriteFont.text = TextUtils.ApplyDisplayMode(text, textDisplayMode);
        SpriteFont.text = FormatText(SpriteFont.text, textFormat);

        if (scaleToArea)
        {
            if(startScale == Vector2.zero)
            {
                startScale = SpriteFont.scale;
            }

            SpriteFont.scale = startScale;
            SpriteFont.Commit();

            var bounds = SpriteFont.GetComponent<Renderer>().bounds;
            // Box-to-rendered-size ratio per axis, times the label's own local scale because
            // renderer bounds are in world space; for example, a box 20 wide, text 40 wide and
            // localScale.x 1 give 0.5.
            float scaleX = limitBoxSize.x / bounds.size.x * transform.localScale.x;
            float scaleY = limitBoxSize.y / bounds.size.y * transform.localScale.y;

            var minScale = Mathf.Min(scaleX, scaleY);

            // Only ever shrinks: the smaller ratio keeps both axes inside the box, and text that
            // already fits keeps the start scale.
            if (minScale < 1)
            {
                SpriteFont.scale *= minScale;
                SpriteFont.Commit();
            }
        }
    } 

    public static string FormatText(string text, TextFormat format)
    {
        switch (format)
        {
            case TextFormat.Time:
                float timeFloaValue;
                if (float.TryParse(text, out timeFloaValue))
                {
                    return TextUtils.TimeFormater(timeFloaValue);
                }
                else
                {
                    return text;
                }
            case TextFormat.Currency:
                return TextUtils.CurrencyFormater(text); 
            case TextFormat.Int:
                int intValue;
                if (int.TryParse(text, out intValue))
                {
                    // Round-trips through int, so "007" becomes "7".
                    return intValue.ToString();
                }
                else
                {
                    return text;
                }
            case TextFormat.Float:
                float floatValue;
                if (float.TryParse(text, out floatValue))
                {
                    // Two decimals, so "3.14159" becomes "3.14"; parsing and output use the
                    // current culture.
                    return floatValue.ToString("F2");
                }
                else
                {
                    return text;
                }
            case TextFormat.IntCommaSeparated:
                if (int.TryParse(text, out intValue))
                {
                    // Invariant "n0" groups thousands with commas and no decimals, so 1234567
                    // becomes "1,234,567"; text that is not a valid int, including values beyond
                    // int range, is returned as is.
                    return intValue.ToString("n0", CultureInfo.InvariantCulture);
                }
                else
                {
                    return text;
                }
        }

        return text;
    }
}
