// Stand-in of NGUI's widgets (global namespace, as NGUI is): colour, alpha, depth and texts are
// kept; nothing is drawn, but a widget with a material calls onRender with it every frame.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public delegate void OnRenderCallback(Material mat);

    public Color color = Color.white;
    public int depth;
    public Material material;
    public Texture mainTexture;
    public OnRenderCallback onRender;

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }

    void Update()
    {
        if (material != null && onRender != null)
        {
            onRender(material);
        }
    }

    /// <summary>
    /// Sizing and redrawing belong to the renderer, which the stand-in does not have.
    /// </summary>
    public virtual void MakePixelPerfect() { }

    public void MarkAsChanged() { }
}

public class UITexture : UIWidget { }

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public enum Overflow { ResizeFreely }

    public string text = "";
    public Font trueTypeFont;
    public int fontSize = 16;
    public Overflow overflowMethod;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public bool applyGradient;
}
