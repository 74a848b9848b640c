/*
 * Runs the game unaltered, recording the sprite sheet and ship count each frame; at frame 5 it
 * checks the back buffer size and two area pixels, then stops, and afterwards checks the sheet
 * size and that ships were spawned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static Garmada.Tests.play_component;

namespace Garmada.Tests
{
  public class start_tests
  {
    [Fact]
    public void the_game_loads_its_sheet_draws_the_area_and_starts_a_wave ()
    {
      Color[] px = new Color[1];
      Texture2D sheet = null;
      int ships = 0;
      int frames = run (g => { }, (g, n) =>
      {
        sheet = get<Texture2D> (g, "all_textures");
        ships = get<int> (g, "numships");
        // Pixels are read only from frame 5, after draws 0 to 4 have filled the area.
        if (n < 5) return true;
        Assert.Equal (1280, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
        Assert.Equal (720, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
        // The player's square at (320, 600) on the dim gray area.
        RenderTarget2D area = get<RenderTarget2D> (g, "maingame_screen");
        area.GetData (0, new Rectangle (320, 600, 1, 1), px, 0, 1);
        Assert.Equal (Color.White, px[0]);
        area.GetData (0, new Rectangle (320, 630, 1, 1), px, 0, 1);
        Assert.Equal (Color.DimGray, px[0]);
        return false;
      });
      // Frames 0 to 5 reach the callback; returning false at 5 leaves the count at 6.
      Assert.Equal (6, frames);
      Assert.Equal (160, sheet.Width);
      Assert.Equal (80, sheet.Height);
      Assert.True (ships > 0);
    }
  }
}
