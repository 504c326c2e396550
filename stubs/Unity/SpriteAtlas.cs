// Stand-in for the engine's sprite atlas asset (UnityEngine.U2D.SpriteAtlas). It holds the sprites
// the host puts in `sprites` and gives them back by name.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // Filled by the host or a test, as the atlas asset would be packed in the editor.
        public List<Sprite> sprites = new List<Sprite>();

        // The first sprite of that name, or null when the atlas has none.
        public Sprite GetSprite(string name)
        {
            if (sprites == null)
            {
                return null;
            }
            foreach (Sprite sprite in sprites)
            {
                if (sprite != null && sprite.name == name)
                {
                    return sprite;
                }
            }
            return null;
        }
    }
}
