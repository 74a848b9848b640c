/*
 * Enemy ship sprite whose type picks its column on the sheet's top row and whether it starts with
 * a shield, which only type 2 gets. draw_ship draws the body through the base draw and then, while
 * a shield remains, two shield frames 45 degrees apart that turn 2 degrees per draw.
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
  class ship_class : sprite_class
  {
    /// <summary>
    /// Column of the shield frame on the sheet's second row.
    /// </summary>
    const int shieldtex_x = 2;

    public int type;
    /// <summary>
    /// Frames of steering left; the spinout ship reuses this field as its spin per frame.
    /// </summary>
    public int lifespan;
    public int reload;
    public int num;
    public int shield;
    public int shieldrot;

    public bool alive;

    public ship_class (int t, int s)
    {
      size.X = s;
      size.Y = s;
      center.X = s / 2;
      center.Y = s / 2;
      texpos.X = t * s;
      texpos.Y = 0;

      type = t;
      if (t == 2)
      {
        shield = 1;
        shieldrot = 0;
      }
      else
      {
        shield = 0;
      }
    }

    public void draw_ship (SpriteBatch spriteBatch, Texture2D texture)
    {
      if (!visible) return;

      draw (spriteBatch, texture);

      if (shield > 0)
      {
        spriteBatch.Draw (texture,
          pos,
          new Rectangle ((int)size.X*shieldtex_x, (int)size.Y, (int)size.X, (int)size.Y),
          Color.White,
          (float)(shieldrot * Math.PI / 180.0),
          center,
          new Vector2 (1, 1),
          SpriteEffects.None,
          0);
        spriteBatch.Draw (texture,
          pos,
          new Rectangle ((int)size.X*shieldtex_x, (int)size.Y, (int)size.X, (int)size.Y),
          Color.White,
          (float)((shieldrot+45) * Math.PI / 180.0),
          center,
          new Vector2 (1, 1),
          SpriteEffects.None,
          0);
        shieldrot += 2;
        // Two copies 45 degrees apart look the same after 90 degrees of turn, so the angle wraps
        // there.
        shieldrot %= 90;
      }
    }
  }
}
