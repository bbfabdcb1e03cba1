using UnityEngine;

/// <summary>
/// Shows an image file from the persistent assets folder on its texture widget.
/// </summary>
public class ImageFromFile : MonoBehaviour
{
    public UITexture ui1;
    public string filePath;

    Texture2D loaded;

    public void LoadTex(string path)
    {
        filePath = path;
        LoadTex();
    }

    /// <summary>
    /// A missing file leaves the widget without a texture.
    /// </summary>
    public void LoadTex()
    {
        Unload();
        loaded = AssetsManager.CreateTextureFromDocumentPath(filePath, TextureWrapMode.Clamp, FilterMode.Bilinear, 0);
        ui1.mainTexture = loaded;
    }

    public void Unload()
    {
        if (loaded != null)
        {
            if (ui1.mainTexture == loaded)
            {
                ui1.mainTexture = null;
            }
            Destroy(loaded);
            loaded = null;
        }
    }
}
