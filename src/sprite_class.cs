/*
 * Base for everything drawn from the shared sprite sheet: texpos and size pick the frame, pos is
 * where the frame's center point lands on screen, and rot is a heading in degrees converted to
 * radians when drawn; hidden sprites draw nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Garmada
{
  class sprite_class
  {
    public double rot;
    public Vector2 center;
    public Vector2 size;
    public Vector2 texpos;
    public Vector2 pos;
    public bool visible;

    public void draw (SpriteBatch spriteBatch, Texture2D texture)
    {
      if (!visible) return;

      spriteBatch.Draw (texture,
        pos,
        new Rectangle ((int)texpos.X, (int)texpos.Y, (int)size.X, (int)size.Y),
        Color.White,
        (float)(rot * Math.PI / 180.0),
        center,
        new Vector2 (1, 1),
        SpriteEffects.None,
        0);
    }
  }
}
