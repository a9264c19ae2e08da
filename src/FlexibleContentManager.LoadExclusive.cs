/*
 * Reads a fresh copy of an asset through ContentManager.ReadAsset, bypassing the cache that Load
 * uses.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Escape
{
    public partial class FlexibleContentManager : ContentManager
    {
        public T LoadExclusive<T>(string assetName)
        {
            return base.ReadAsset<T>(assetName, null);
        }
    }
}
