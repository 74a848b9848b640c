using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using static Garmada.Tests.play_component;

namespace Garmada.Tests
{
  /// <summary>
  /// The controls, pressed through the stand-in controller of stubs/VirtualPad, on an area with no
  /// ships.
  /// </summary>
  public class pad_tests
  {
    static bool attached;

    static void press (string line)
    {
      if (!attached) StartupHook.attach ();
      attached = true;
      StartupHook.command (line);
    }

    /// <summary>
    /// Where the player stops on one axis: 20 px inside the edge the stick points to, or past it
    /// by less than the last step, since the bound is checked before each move.
    /// </summary>
    static void stops_inside (float start, int dir, float end)
    {
      if (dir > 0) Assert.InRange (end, 620, 625.99f);
      if (dir < 0) Assert.InRange (end, 14.01f, 20);
      if (dir == 0) Assert.Equal (start, end);
    }

    [Theory]
    [InlineData (1, 0)]
    [InlineData (-1, 1)]
    public void the_stick_moves_the_player_6_px_a_frame_and_keeps_him_20_px_inside (int x, int y)
    {
      List<Vector2> path = new List<Vector2> ();
      press ("stick " + x + " " + y);
      try
      {
        run (quiet, (g, n) =>
        {
          path.Add (get<player_class> (g, "player").pos);
          return n < 150;
        });
      }
      finally
      {
        press ("stick 0 0");
      }
      Vector2 end = path[path.Count - 1];
      stops_inside (320, x, end.X);
      stops_inside (600, -y, end.Y);
      for (int n = 1; n < path.Count; n++)
      {
        Vector2 step = path[n] - path[n - 1];
        Assert.True (step.X == 0 || Math.Abs (step.X - 6 * x) < 0.01, "X step " + step.X);
        Assert.True (step.Y == 0 || Math.Abs (step.Y + 6 * y) < 0.01, "Y step " + step.Y);
      }
    }

    [Fact]
    public void a_gives_one_shot_a_press_that_flies_straight_up_and_is_hidden_past_the_top ()
    {
      List<Vector2> flight = new List<Vector2> ();
      int shots = 0;
      try
      {
        run (quiet, (g, n) =>
        {
          bullet_class[] shot = get<bullet_class[]> (g, "shot");
          shots = get<int> (g, "numshots");
          // Held for 20 frames, let go for 5, pressed again for 5.
          if (n == 10 || n == 35) press ("a down");
          if (n == 30 || n == 40) press ("a up");
          if (n == 30) Assert.Equal (1, shots);
          if (shots > 0 && shot[0].visible) flight.Add (shot[0].pos);
          return n < 140;
        });
      }
      finally
      {
        press ("a up");
      }
      Assert.Equal (2, shots);
      Assert.InRange (flight.Count, 80, 90);
      Assert.Equal (new Vector2 (320, 577), flight[0]);
      for (int n = 1; n < flight.Count; n++)
        Assert.Equal (flight[n - 1] - new Vector2 (0, 7), flight[n]);
      Assert.True (flight[flight.Count - 1].Y < 0);
    }

    [Fact]
    public void back_ends_the_game ()
    {
      press ("back");
      int frames;
      try
      {
        frames = run (g => { }, (g, n) => n < 300);
      }
      finally
      {
        press ("back up");
      }
      Assert.True (frames < 10, frames + " frames");
    }
  }
}
