/*
 * Enemy bullets and player shots share one sprite, drawn from the frame one row down and three
 * columns across the sheet. Each draw tints it with a colour that cycles yellow, cyan and magenta,
 * so the flicker follows the draw rate rather than the update rate.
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
  class bullet_class : sprite_class
  {
    int color;

    public bullet_class (int s)
    {
      size.X = s;
      size.Y = s;
      center.X = s / 2;
      center.Y = s / 2;
      texpos.X = s * 3;
      texpos.Y = s;
      color = 0;
    }

    public void draw_bullet (SpriteBatch spriteBatch, Texture2D texture)
    {
      if (!visible) return;

      Color c;
      switch (color)
      {
        case 0:c = Color.Yellow; break;
        case 1:c = Color.Cyan; break;
        case 2:c = Color.Magenta; break;
        default:c = Color.White; break;
      }
      spriteBatch.Draw (texture,
        pos,
        new Rectangle ((int)texpos.X, (int)texpos.Y, (int)size.X, (int)size.Y),
        c,
        (float)(rot * Math.PI / 180.0),
        center,
        new Vector2 (1, 1),
        SpriteEffects.None,
        0);
      color++;
      color %= 3;
    }
  }
}
