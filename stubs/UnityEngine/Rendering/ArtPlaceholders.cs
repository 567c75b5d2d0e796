// Stand-in for UnityEngine (plain stand-in of the engine): the blank placeholders that Resources.Load returns for missing art.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Art is not shipped: a texture, material, mesh or sprite that the host did not register loads
    /// as a blank one named after the asset. An untyped load gives a texture (the only art the game
    /// loads that way); other types give null.
    /// </summary>
    internal static class ArtPlaceholders
    {
        internal static Object Make(string path, Type type)
        {
            Object asset = null;
            if (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(Texture2D)))
            {
                asset = new Texture2D(0, 0);
            }
            else if (type == typeof(Material))
            {
                asset = new Material((Shader)null);
            }
            else if (type == typeof(Mesh))
            {
                asset = new Mesh();
            }
            else if (type == typeof(Sprite))
            {
                asset = new Sprite();
            }
            if (asset != null)
            {
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            }
            return asset;
        }
    }
}
