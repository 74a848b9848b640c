/*
 * Holds the player's sprite and one frame's controller reading: read_controls samples the pad,
 * stores the left stick and feeds the A button into an edge detector used for firing.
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
  class player_class : sprite_class
  {
    public int reload;

    public GamePadState gamePadState;
    public Vector2 lstick;
    public button_class firebutton;

    public player_class (int s)
    { 
      size.X = s;
      size.Y = s;
      center.X = s / 2;
      center.Y = s / 2;
      texpos.X = 0;
      texpos.Y = s;

      firebutton = new button_class ();
    }

    public void read_controls (PlayerIndex playerIndex)
    {
      gamePadState = GamePad.GetState (playerIndex);
      lstick = gamePadState.ThumbSticks.Left;
      // Stick up gives positive Y, but screen Y grows downward, so the sign is flipped.
      lstick.Y = -lstick.Y;
      firebutton.set_state (gamePadState.Buttons.A == ButtonState.Pressed);
    }
  }
}
