using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the art: bundled textures through Resources, downloaded ones from the persistent assets
/// folder, and fonts by name.
/// </summary>
public static class AssetsManager
{
    static readonly Dictionary<string, Font> fontCache = new Dictionary<string, Font>();

    /// <summary>
    /// The banner bundled for the companion, or null when none is.
    /// </summary>
    public static Texture2D LoadCompanionBanner(string id)
    {
        return Resources.Load<Texture2D>(string.Format("Companion/C{0}/List_Icon", id));
    }

    /// <summary>
    /// One font per name, made on first use and shared after.
    /// </summary>
    public static Font GetFontFromCache(string name)
    {
        if (!fontCache.TryGetValue(name, out var font))
        {
            font = new Font(name);
            fontCache[name] = font;
        }
        return font;
    }

    /// <summary>
    /// A texture from an image under the persistent assets folder; null when the file is not there.
    /// </summary>
    public static Texture2D CreateTextureFromDocumentPath(string path, TextureWrapMode wrapMode, FilterMode filterMode, int anisoLevel)
    {
        string file = Config.PersistentAssetsDirectory + path;
        if (!File.Exists(file))
        {
            return null;
        }
        var tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(file));
        tex.name = Path.GetFileNameWithoutExtension(file);
        tex.wrapMode = wrapMode;
        tex.filterMode = filterMode;
        tex.anisoLevel = anisoLevel;
        return tex;
    }
}
