using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static Garmada.Tests.play_component;

namespace Garmada.Tests
{
  /// <summary>
  /// The rules of src/Game1.cs, on scenes set by hand before the first frame.
  /// </summary>
  public class rules_tests
  {
    static ship_class new_ship (int type, int num, float x, float y, double rot)
    {
      ship_class s = new ship_class (type, 40);
      s.num = num;
      s.pos = new Vector2 (x, y);
      s.rot = rot;
      s.alive = true;
      s.visible = true;
      s.lifespan = 400;
      return s;
    }

    static bullet_class new_bullet (float x, float y, double rot)
    {
      bullet_class b = new bullet_class (40);
      b.pos = new Vector2 (x, y);
      b.rot = rot;
      b.visible = true;
      return b;
    }

    static bool offscreen (Vector2 p)
    {
      return p.X < 0 || p.Y < 0 || p.X > 640 || p.Y > 640;
    }

    /// <summary>
    /// Heading from a toward b, 0 up and clockwise, worked out apart from the game's own.
    /// </summary>
    public static double heading (Vector2 a, Vector2 b)
    {
      return Math.Atan2 (b.X - a.X, a.Y - b.Y) * 180 / Math.PI;
    }

    /// <summary>
    /// Each new wave adds one to a fleet's size or score.
    /// </summary>
    static int resets (Game1 g)
    {
      return get<fleet_class[]> (g, "fleet").Sum (f => f.size + f.score);
    }

    [Fact]
    public void a_shot_kills_within_36_px_a_shield_soaks_one_hit_and_the_last_ship_spins_out ()
    {
      int spun_out = -1, wave = -1;
      run (g =>
      {
        // ship[0] flies up from (320, 200); ship[1], type 2, waits unlaunched at (100, 200).
        ship_class[] ship = get<ship_class[]> (g, "ship");
        ship[0] = new_ship (0, 0, 320, 200, 0);
        ship[1] = new_ship (2, 4, 100, 200, 0);
        set (g, "numships", 2);
        // Each shot moves 7 up before it is checked: 26 px from ship[0], then 36.5 and 35.5 from
        // ship[1].
        bullet_class[] shot = get<bullet_class[]> (g, "shot");
        shot[0] = new_bullet (320, 227, 0);
        shot[1] = new_bullet (136.5f, 207, 0);
        shot[2] = new_bullet (135.5f, 207, 0);
        set (g, "numshots", 3);
      }, (g, n) =>
      {
        ship_class[] ship = get<ship_class[]> (g, "ship");
        bullet_class[] shot = get<bullet_class[]> (g, "shot");
        explosion_class[] explosion = get<explosion_class[]> (g, "explosion");
        ship_class spinout = get<ship_class> (g, "spinout_ship");
        if (n == 0)
        {
          Assert.False (shot[0].visible);
          Assert.False (ship[0].alive || ship[0].visible);
          Assert.Equal (1, get<int> (g, "numexplosions"));
          Assert.Equal (new Vector2 (320, 194), explosion[0].pos);
          Assert.True (shot[1].visible);
          Assert.False (shot[2].visible);
          Assert.True (ship[1].alive);
          Assert.Equal (0, ship[1].shield);
        }
        // Hidden by its 30th draw; the first frame has no draw, draw n comes after frame n.
        if (n == 30) Assert.True (explosion[0].visible);
        if (n == 31) Assert.False (explosion[0].visible);
        if (n == 16)
        {
          // Drawn last with 16 of 30 left: a magenta piece 56 px above, faded over the dim gray.
          Color[] px = new Color[1];
          get<RenderTarget2D> (g, "maingame_screen").GetData (0, new Rectangle (320, 138, 1, 1), px, 0, 1);
          Assert.Equal ((185, 49, 185), (px[0].R, px[0].G, px[0].B));
        }
        if (n == 9)
        {
          shot[3] = new_bullet (100, 227, 0);
          set (g, "numshots", 4);
        }
        if (n == 10)
        {
          Assert.False (ship[1].alive);
          Assert.True (spinout.visible);
          Assert.Equal (1, get<int> (g, "numexplosions"));
          Assert.Equal (new Vector2 (100, 200), ship[0].pos);
        }
        if (n > 10 && spinout.visible)
        {
          Assert.Equal (ship[0].pos, spinout.pos);
          Assert.Equal (new Vector2 (100, 200 - 6 * (n - 10)), ship[0].pos);
        }
        if (spun_out < 0 && n > 10 && !spinout.visible) spun_out = n;
        if (resets (g) > 0)
        {
          wave = n;
          return false;
        }
        return n < 100;
      });
      // 200 px up at 6 a frame, past the top on the 34th; the next frame starts a wave.
      Assert.Equal (44, spun_out);
      Assert.Equal (45, wave);
    }

    [Theory]
    [InlineData ("ship[0] on the area", 10)]
    [InlineData ("an explosion", 31)]
    [InlineData ("an enemy bullet", 4)]
    [InlineData ("a ship", 5)]
    public void a_wave_starts_only_once_all_is_gone (string left, int frame)
    {
      int wave = -1;
      run (g =>
      {
        ship_class[] ship = get<ship_class[]> (g, "ship");
        switch (left)
        {
          case "ship[0] on the area":
            ship[0].pos = new Vector2 (320, 320);
            break;
          case "an explosion":
            get<explosion_class[]> (g, "explosion")[0] = new explosion_class (40);
            set (g, "numexplosions", 1);
            break;
          case "an enemy bullet":
            // 620 down at 7 a frame: past the edge on the 3rd, hidden on the 4th.
            get<bullet_class[]> (g, "bullet")[0] = new_bullet (320, 620, 180);
            set (g, "numbullets", 1);
            break;
          case "a ship":
            // Done homing, heading down from 620 at 6 a frame.
            ship[1] = new_ship (0, 0, 320, 620, 180);
            ship[1].lifespan = 0;
            set (g, "numships", 2);
            break;
        }
      }, (g, n) =>
      {
        if (left == "ship[0] on the area" && n == 9)
          get<ship_class[]> (g, "ship")[0].pos = new Vector2 (320, -1);
        if (resets (g) == 0) return n < 100;
        wave = n;
        return false;
      });
      Assert.Equal (frame, wave);
    }

    [Fact]
    public void a_wave_spawns_mirrored_facing_the_centre_launches_7_frames_apart_and_leaves_after_homing ()
    {
      Vector2 spawn = new Vector2 (540, -60);
      double facing = heading (spawn, new Vector2 (320, 320));
      int[] hidden = { -1, -1, -1, -1, -1 };
      run (g =>
      {
        // ship[0] left past the bottom at (100, 700); fleet 0 comes next with 5 ships.
        get<ship_class[]> (g, "ship")[0].pos = new Vector2 (100, 700);
        set (g, "curfleet", 3);
        get<fleet_class[]> (g, "fleet")[0].size = 5;
      }, (g, n) =>
      {
        ship_class[] ship = get<ship_class[]> (g, "ship");
        Assert.Equal (5, get<int> (g, "numships"));
        if (n == 0)
          for (int s = 1; s < 5; s++)
          {
            Assert.Equal (spawn, ship[s].pos);
            Assert.Equal (facing, ship[s].rot, 6);
          }
        for (int s = 0; s < 5; s++)
        {
          if (n < 7 * 5) Assert.Equal (n >= 7 * s, ship[s].visible);
          if (hidden[s] < 0 && n > 7 * s && !ship[s].visible)
          {
            hidden[s] = n;
            Assert.Equal (0, ship[s].lifespan);
            Assert.True (offscreen (ship[s].pos));
          }
        }
        return hidden.Min () < 0 && n < 1000;
      });
      // 400 frames homing after each launch, then off the area.
      for (int s = 0; s < 5; s++) Assert.InRange (hidden[s], 7 * s + 400, 999);
    }

    [Theory]
    [InlineData (1, 1, 1, 0, 0, true, 2)]
    [InlineData (2, 0, 1, 1, 1, false, 0)]
    [InlineData (3, 2, 2, 2, 0, false, 3)]
    public void the_next_fleet_has_the_lowest_score_from_the_one_after_and_leads_with_its_own_type (int current, int score0, int score1, int score2, int score3, bool survived, int next)
    {
      int[] scores = { score0, score1, score2, score3 };
      run (g =>
      {
        fleet_class[] fleet = get<fleet_class[]> (g, "fleet");
        for (int f = 0; f < 4; f++) fleet[f].score = scores[f];
        fleet[next].size = 6;
        set (g, "curfleet", current);
        // The last wave's ship is off the area, alive if it got through.
        ship_class[] ship = get<ship_class[]> (g, "ship");
        ship[0] = new_ship (0, 0, 320, -1, 0);
        ship[0].visible = false;
        ship[0].alive = survived;
        set (g, "numships", 1);
      }, (g, n) =>
      {
        fleet_class[] fleet = get<fleet_class[]> (g, "fleet");
        ship_class[] ship = get<ship_class[]> (g, "ship");
        Assert.Equal (next, get<int> (g, "curfleet"));
        Assert.Equal (scores[current] + (survived ? 1 : 0), fleet[current].score);
        Assert.Equal ((current == next ? 6 : 0) + (survived ? 0 : 1), fleet[current].size);
        Assert.Equal (fleet[next].size, get<int> (g, "numships"));
        for (int s = 0; s < fleet[next].size; s++)
          Assert.Equal (s % 4 == 0 ? next : 0, ship[s].type);
        return false;
      });
    }

    [Theory]
    // Type 1 fires ahead every third frame while the player is within 20 degrees: here 0, then 20.4.
    [InlineData (1, 0, 320, 100, 0, 3, 1)]
    [InlineData (1, 0, 520, 100, -1, 0, 0)]
    // Only a ship whose num is a multiple of 4 fires.
    [InlineData (1, 1, 320, 100, -1, 0, 0)]
    // Type 2 fires at the player within 5 degrees, here 1.1, then waits 30 frames; not at 5.3.
    [InlineData (2, 0, 330, 100, 0, 31, 1)]
    [InlineData (2, 0, 370, 100, -1, 0, 0)]
    // Type 3 fires a pair when the player is 90 degrees to either side, not ahead.
    [InlineData (3, 0, 620, 639, 0, 61, 2)]
    [InlineData (3, 0, 20, 639, 0, 61, 2)]
    [InlineData (3, 0, 320, 100, -1, 0, 0)]
    public void enemy_ships_fire_by_type_and_bullets_fly_7_px_a_frame_until_past_an_edge (int type, int num, float x, float y, int first, int every, int pair)
    {
      List<int> fired = new List<int> ();
      Vector2?[] last = new Vector2?[100];
      int seen = 0, gone = 0;
      run (g =>
      {
        // The ship heads up from the bottom straight at the centre, so it doesn't turn.
        get<ship_class[]> (g, "ship")[0] = new_ship (type, num, 320, 639, 0);
        set (g, "numships", 1);
        set (g, "launch", 100);
        get<player_class> (g, "player").pos = new Vector2 (x, y);
      }, (g, n) =>
      {
        Vector2 ship = get<ship_class[]> (g, "ship")[0].pos;
        Vector2 player = get<player_class> (g, "player").pos;
        bullet_class[] bullet = get<bullet_class[]> (g, "bullet");
        int count = get<int> (g, "numbullets");
        for (int b = 0; b < seen; b++)
        {
          if (last[b] == null) continue;
          if (bullet[b].visible) Assert.Equal (7, Vector2.Distance (last[b].Value, bullet[b].pos), 3);
          else
          {
            Assert.True (offscreen (last[b].Value));
            gone++;
          }
          last[b] = bullet[b].visible ? bullet[b].pos : null;
        }
        if (count == seen) return n < 49;
        fired.Add (n);
        Assert.Equal (seen + pair, count);
        // A new bullet has left the ship by one 7 px step: ahead, at the player, or away from him.
        Vector2 aim = type == 1 ? new Vector2 (0, -7) : Vector2.Normalize (player - ship) * 7;
        Assert.True (Vector2.Distance (ship + aim, bullet[seen].pos) < 0.01);
        if (pair == 2) Assert.True (Vector2.Distance (ship - aim, bullet[seen + 1].pos) < 0.01);
        for (; seen < count; seen++) last[seen] = bullet[seen].pos;
        return n < 49;
      });
      List<int> expected = new List<int> ();
      for (int f = first; f >= 0 && f < 50; f += every) expected.Add (f);
      Assert.Equal (expected, fired);
      // Type 3's pairs fly sideways off the area within the 50 frames.
      Assert.Equal (type == 3 ? pair : 0, gone);
    }
  }
}
