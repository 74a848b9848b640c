/*
 * Animates a burst of eight pieces flying out from a point, advancing one step per draw call and
 * fading and recolouring as it goes. Each draw places the pieces 45 degrees apart, offset by rot,
 * at a radius that grows by 4 pixels per draw. It then counts lifespan down and hides the
 * explosion after 30 draws.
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
  class explosion_class : sprite_class
  {
    const int maxlifespan = 30;
    const int explosionspeed = 4;
    const int explosionpieces = 8;

    int color;
    int lifespan;

    Vector2 pol2cart (double a, double r)
    {
      Vector2 ret;

      ret.X = (float)(Math.Sin (a * Math.PI / 180) * r);
      ret.Y = -(float)(Math.Cos (a * Math.PI / 180) * r);
      return ret;
    }

    public explosion_class (int s)
    {
      size.X = s;
      size.Y = s;
      center.X = s / 2;
      center.Y = s / 2;
      texpos.X = s * 3;
      texpos.Y = s;
      color = 0;
      lifespan = maxlifespan;
      visible = true;
    }

    public void draw_explosion (SpriteBatch spriteBatch, Texture2D texture)
    {
      if (!visible) return;

      Color c;
      switch (color)
      {
        case 0: c = Color.Yellow; break;
        case 1: c = Color.Cyan; break;
        case 2: c = Color.Magenta; break;
        default: c = Color.White; break;
      }

      // Alpha falls linearly with the remaining life: 30 gives 255, 15 gives 127, and the last
      // draw at 1 gives 8.
      c.A = (byte)(lifespan * 255 / maxlifespan);

      for (int n = 0; n < explosionpieces; n++)
      {
        // The radius is 0 on the first draw and (30 - 1) * 4 = 116 pixels on the last.
        Vector2 dpos = pol2cart (n * 45 + rot, (maxlifespan-lifespan)*explosionspeed)+pos;
        spriteBatch.Draw (texture,
          dpos,
          new Rectangle ((int)texpos.X, (int)texpos.Y, (int)size.X, (int)size.Y),
          c,
          0,
          center,
          new Vector2 (1, 1),
          SpriteEffects.None,
          0);
      }
      color++;
      color %= 3;
      lifespan--;
      if (lifespan == 0) visible = false;
    }
  }
}
