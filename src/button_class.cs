/*
 * Turns a raw pressed or released reading, fed in once per frame through set_state, into a held
 * flag and a one-frame press edge: hit is true only on the first pressed reading after a release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Garmada
{
  class button_class
  {
    public bool hit;
    public bool down;

    public button_class ()
    {
      down = false;
      hit = false;
    }

    public void set_state (bool s)
    {
      if (s)
      {
        if (down)
          hit = false;
        else
          hit = true;
        down = true;
      }
      else
      {
        down = false;
        hit = false;
      }
    }
  }
}
