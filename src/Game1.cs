/*
 * Runs a single-player shooter on a 640-pixel square field that is drawn to an off-screen target
 * and centred in the window. Each Update calls go: it starts a new wave through reset when nothing
 * is left on screen, moves the player, then moves either the wave's ships along a shared weaving
 * path or the spinning last ship, then enemy bullets, then player shots with their hit test. Waves
 * come from four fleet records, and next_fleet picks the fleet whose waves have least often
 * survived. Ships, bullets and explosions sit in fixed arrays filled from index 0, and reset
 * empties them by zeroing their counts.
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
  /// <summary>
  /// Per-type wave record: size is how many ships reset launches for this type, and score is how
  /// many of its waves ended with a ship still alive.
  /// </summary>
  public class fleet_class
  {
    public int size;
    public int score;
    public fleet_class ()
    {
      size = 0;
      score = 0;
    }
  }

  public class Game1:Microsoft.Xna.Framework.Game
  {
    /// <summary>
    /// Side of the square play field in pixels, used by offscreen, the render target and the spawn
    /// mirror.
    /// </summary>
    const int maingame_size = 640;
    /// <summary>
    /// Largest heading change per frame, in degrees, for a weaving ship; it is also the spinout's
    /// spin rate.
    /// </summary>
    const int maxangle = 10;
    /// <summary>
    /// Frames a ship steers by the centre's bearing relative to its own heading before switching to
    /// absolute bearing and being allowed to leave.
    /// </summary>
    const int maxlifespan = 400;
    /// <summary>
    /// Frames between successive ships of a wave, used both for their launch and for the phase of
    /// their weave.
    /// </summary>
    const int shipspacing = 7;
    const int shipspeed = 6;
    const int bulletspeed = 7;
    /// <summary>
    /// Half-period of the weave sine in frames; with sinx wrapping at 240, one full swing takes 240
    /// frames.
    /// </summary>
    const int sindenom = 120;
    const int shipsize = 40;
    const int maxnumships = 1001;
    const int maxnumbullets = 1001;
    const int maxnumshots = 1001;
    const int maxnumexplosions = 1001;
    const int numtypes = 4;

    const int shiphitrad = 32;
    const int playerhitrad = 4;
    const int bullethitrad = 4;

    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;
    RenderTarget2D maingame_screen;
    /// <summary>
    /// Drawn in place of a wave's last ship while it tumbles away; its lifespan field holds the
    /// spin per frame.
    /// </summary>
    ship_class spinout_ship;
    sprite_class ship_spawn;
    player_class player;
    Texture2D all_textures;

    double dist (Vector2 a, Vector2 b)
    {
      double x = a.X - b.X;
      double y = a.Y - b.Y;

      return Math.Sqrt (x*x + y*y);
    }

    /// <summary>
    /// Direction from a toward b in degrees, 0 up and clockwise, matching pol2cart: b straight
    /// above a gives 0, to its right gives 90.
    /// </summary>
    double get_angle (Vector2 a, Vector2 b)
    {
      // Atan2 is given x before y, so the angle is measured from the vertical axis, and results
      // lie between -180 and 180.
      float x = a.X - b.X;
      float y = a.Y - b.Y;

      return -Math.Atan2 (x, y) / (Math.PI / 180.0);
    }

    double get_angle (sprite_class a, Vector2 b)
    {
      return get_angle (a.pos, b);
    }

    double get_angle (Vector2 a, sprite_class b)
    {
      return get_angle (a, b.pos);
    }

    double get_angle (sprite_class a, sprite_class b)
    {
      return get_angle (a.pos, b.pos);
    }

    /// <summary>
    /// Bearing of b from a, minus heading ar, wrapped into -180..180 so that its sign tells which
    /// side b lies on; a bearing of 170 with ar = -170 gives 340, which wraps to -20.
    /// </summary>
    double rel_angle (Vector2 a, Vector2 b, double ar)
    {
      double n = get_angle (a, b);

      n -= ar;
      while (n > 180) n -= 360;
      while (n < -180) n += 360;

      return n;
    }

    double rel_angle (sprite_class a, Vector2 b)
    {
      return rel_angle (a.pos, b, a.rot);
    }

    double rel_angle (Vector2 a, sprite_class b)
    {
      return get_angle (a, b.pos);
    }

    double rel_angle (sprite_class a, sprite_class b)
    {
      return rel_angle (a.pos, b.pos, a.rot);
    }

    /// <summary>
    /// Turns heading a in degrees and length r into an offset in screen coordinates, where Y grows
    /// downward: a = 0 gives (0, -r) and a = 90 gives (r, 0).
    /// </summary>
    Vector2 pol2cart (double a, double r)
    {
      Vector2 ret;

      ret.X = (float)(Math.Sin (a * Math.PI / 180) * r);
      ret.Y = -(float)(Math.Cos (a * Math.PI / 180) * r);
      return ret;
    }

    Vector2 center = new Vector2 (320, 320);
    /// <summary>
    /// Weave phase counter; it advances only while the fleet moves and wraps at 240.
    /// </summary>
    int sinx = 0;
    /// <summary>
    /// Frames since the current wave started moving, used to stagger ship launches.
    /// </summary>
    int launch = 0;
    int curfleet = 0;
    int numships = 0;
    int numbullets = 0;
    int numshots = 0;
    int numexplosions = 0;
    Random rand = new Random ();
    fleet_class[] fleet = new fleet_class[numtypes];
    ship_class[] ship = new ship_class[maxnumships];
    bullet_class[] bullet = new bullet_class[maxnumbullets];
    bullet_class[] shot = new bullet_class[maxnumshots];
    explosion_class[] explosion = new explosion_class[maxnumexplosions];

    public Game1 ()
    {
      graphics = new GraphicsDeviceManager (this);
      Content.RootDirectory = "Content";
    }

    protected override void Initialize ()
    {
      graphics.PreferredBackBufferWidth = 1280;
      graphics.PreferredBackBufferHeight = 720;
      graphics.ApplyChanges ();

      for (int n = 0; n < numtypes; n++) fleet[n] = new fleet_class ();

      player = new player_class (shipsize);
      player.pos.X = 320;
      player.pos.Y = 600;
      player.visible = true;
      
      ship_spawn = new sprite_class ();

      // ship[0] starts just above the field, so the first go finds everything invisible and calls
      // reset, which builds the spawn point from this position.
      ship[0] = new ship_class (0, 0);
      ship[0].pos.X = rand.Next (maingame_size);
      ship[0].pos.Y = -1;

      spinout_ship = new ship_class (0, 0);
      spinout_ship.visible = false;

      maingame_screen = new RenderTarget2D (GraphicsDevice,
        maingame_size,
        maingame_size,
        false,
        SurfaceFormat.Color,
        DepthFormat.None);

      base.Initialize ();
    }
    protected override void LoadContent ()
    {
      spriteBatch = new SpriteBatch (GraphicsDevice);

      all_textures = Content.Load<Texture2D> ("garmada sprites");
    }

    protected override void UnloadContent ()
    {
    }

    /// <summary>
    /// Mirrors the point where the last wave left across the vertical centre line, lifts a point
    /// below the field above it, and faces the result toward the centre; (100, 700) becomes (540,
    /// -60).
    /// </summary>
    void set_ship_spawn (Vector2 p)
    {
      ship_spawn.pos = p;
      if (ship_spawn.pos.Y > maingame_size)
        ship_spawn.pos.Y = maingame_size-ship_spawn.pos.Y;
      ship_spawn.pos.X = maingame_size - ship_spawn.pos.X;
      ship_spawn.rot = get_angle (ship_spawn.pos, center);
    }

    /// <summary>
    /// Appends a ship at the spawn point and hidden; num records its index, which sets both its
    /// launch delay and whether it may fire, and requests past the pool size are dropped.
    /// </summary>
    void new_ship (int t)
    {
      if (numships == maxnumships) return;
      int ns = numships;
      ship[ns] = new ship_class (t, shipsize);

      ship[ns].num = ns;
      ship[ns].visible = false;
      ship[ns].type = t;
      ship[ns].alive = true;
      ship[ns].pos = ship_spawn.pos;
      ship[ns].rot = ship_spawn.rot;
      ship[ns].lifespan = maxlifespan;
      ship[ns].reload = 30;

      numships++;
    }

    void new_bullet (sprite_class s, double a)
    {
      if (numbullets == maxnumbullets) return;
      int nb = numbullets;
      bullet[nb] = new bullet_class (shipsize);
      bullet[nb].pos = s.pos;
      bullet[nb].rot = a;
      bullet[nb].visible = true;
      numbullets++;
    }

    /// <summary>
    /// Reuses the first slot whose shot has gone invisible and grows numshots only when no slot is
    /// free; shots are not cleared by reset.
    /// </summary>
    void new_shot ()
    {
      int shotn;

      for (shotn=0;shotn<numshots;shotn++)
        if (!shot[shotn].visible) break;

      if (shotn == maxnumshots - 1) return;
      if (shotn == numshots) numshots++;
      shot[shotn] = new bullet_class (shipsize);
      shot[shotn].pos = player.pos + new Vector2 (0, -16);
      shot[shotn].rot = 0;
      shot[shotn].visible = true;
    }

    /// <summary>
    /// Scores the wave just ended, then picks the fleet with the lowest score, checking curfleet+1
    /// first and curfleet itself last; strict less-than keeps the earliest in that order on a tie.
    /// From the start, fleet 0 has no ships and so counts as destroyed: its size becomes 1, and
    /// with all scores at 0, fleet 1 is picked.
    /// </summary>
    void next_fleet ()
    {
      bool survived = false;
      // Ships that flew off after their lifespan remain alive, so escaping counts as surviving.
      for (int n = 0; n < numships; n++)
        if (ship[n].alive) survived = true;

      if (survived)
        fleet[curfleet].score++;
      else
        fleet[curfleet].size++;

      int nextfleet;
      nextfleet = (curfleet + 1) % numtypes;
      
      for (int n = 1; n < numtypes; n++)
      {
        int a = (curfleet + 1 + n) % numtypes;
        if (fleet[a].score < fleet[nextfleet].score)
          nextfleet = a;
      }

      curfleet = nextfleet;
    }

    /// <summary>
    /// set_ship_spawn must read ship[0] before new_ship overwrites that slot, and next_fleet must
    /// read the old numships before it is zeroed. The first ship and every fourth one after it take
    /// the chosen fleet's type; the rest are type 0.
    /// </summary>
    void reset ()
    {
      set_ship_spawn (ship[0].pos);
      next_fleet ();

      numships = 0;
      numbullets = 0;
      numexplosions = 0;

      // A fleet of size 0 launches nothing, so the next frame finds everything invisible and
      // resets again.
      for (int n = 0; n < fleet[curfleet].size; n++)
      {
        if (n % 4 == 0)
          new_ship (curfleet);
        else
          new_ship (0);
      }

      launch = 0;
    }

    /// <summary>
    /// Tests only the sprite's origin point against the field, not its outline.
    /// </summary>
    bool offscreen (sprite_class s)
    {
      if (s.pos.X < 0 || s.pos.Y < 0)
        return true;
      if (s.pos.X > maingame_size || s.pos.Y > maingame_size)
        return true;
      return false;
    }

    void move_ship (ship_class s, int f)
    {
      // Ship n waits n * 7 frames after the wave starts; ship 3, for example, starts moving when
      // launch reaches 21.
      if (launch < s.num * shipspacing) return;

      if (offscreen (s) && s.lifespan <= 0)
      {
        s.visible = false;
        return;
      }

      // Destroyed ships keep moving but stay hidden.
      s.visible = s.alive;

      // Subtracting the ship's own delay from the shared phase makes each ship trace the path of
      // the ship before it.
      f -= s.num * shipspacing;

      Double sr;
      if (s.lifespan > 0)
      {
        // The turn amplitude scales with how far the centre lies off the ship's heading, up to
        // maxangle: a centre 90 degrees to the side gives 5 degrees.
        sr = Math.Abs (rel_angle (s, center) * (maxangle / 180.0));
        s.lifespan--;
      }
      else
      {
        sr = Math.Abs (get_angle (s, center) * (maxangle / 180.0));
      }
      // At f = 60 the sine factor is 1, so the full amplitude is added to the heading.
      s.rot += (Math.Sin (f * Math.PI / sindenom) * sr);
      s.pos += pol2cart (s.rot, shipspeed);

      // none of the following applies to an ex-member of the fleet

      if (!s.alive) return;

      // Only every fourth index may fire, and after reset those are exactly the fleet-type ships;
      // on other frames reload counts down to 0.
      if (s.num % 4 == 0 && s.reload == 0)
      {
        switch (s.type)
        {
          case 1:// rapid fire straight ahead
            // Fires along its own heading while the player is within 20 degrees of it; a reload of
            // 2 allows at most one bullet every third frame.
            if (Math.Abs (rel_angle (s, player)) < 20)
            {
              new_bullet (s, s.rot);
              s.reload = 2;
            }
            break;
          case 2:// classic: aims at player
            if (Math.Abs (rel_angle (s, player)) < 5)
            {
              new_bullet (s, get_angle (s, player));
              s.reload = 30;
            }
            break;
          case 3:// shoots side bullets
            // Fires when the player is abeam, within 5 degrees of 90 on either side, sending one
            // bullet toward the player and one directly away.
            if (Math.Abs (rel_angle (s, player) + 90) < 5)
            {
              new_bullet (s, get_angle (s, player));
              new_bullet (s, get_angle (player, s));
              s.reload = 60;
            }
            else
              if (Math.Abs (rel_angle (s, player) - 90) < 5)
              {
                new_bullet (s, get_angle (s, player));
                new_bullet (s, get_angle (player, s));
                s.reload = 60;
              }

            break;
        }
      }
      else
        if (s.reload > 0) s.reload--;
    }

    void move_bullet (bullet_class b)
    {
      // Bullets that leave the field are hidden and no longer moved; heading 0 takes a shortcut
      // equal to pol2cart(0, speed), which is straight up.
      if (offscreen (b))
      {
        b.visible = false;
      }
      else
      {
        if (b.rot == 0)
          b.pos.Y -= bulletspeed;
        else
          b.pos += pol2cart (b.rot, bulletspeed);
      }
    }

    /// <summary>
    /// Reset condition: no spinout, ship[0] outside the field, and no visible ship, explosion or
    /// enemy bullet; player shots are not checked.
    /// </summary>
    bool all_invisible ()
    {
      if (spinout_ship.visible) return false;
      if (!offscreen (ship[0])) return false;

      int n;

      for (n=0;n<numships;n++)
        if (ship[n].visible) return false;

      for (n = 0; n < numexplosions; n++)
        if (explosion[n].visible) return false;

      for (n = 0; n < numbullets; n++)
        if (bullet[n].visible) return false;

      return true;
    }

    void move_player ()
    {
      int b = 20;

      player.read_controls (PlayerIndex.One);

      // try to keep it on the screen.  multiply each lstick by 6
      if (player.lstick.X < -0.1 && player.pos.X > b)
        player.pos.X += 6 * player.lstick.X;
      if (player.lstick.X > 0.1 && player.pos.X < (maingame_size - b))
        player.pos.X += 6 * player.lstick.X;

      if (player.lstick.Y < -0.1 && player.pos.Y > b)
        player.pos.Y += 6 * player.lstick.Y;
      if (player.lstick.Y > 0.1 && player.pos.Y < (maingame_size - b))
        player.pos.Y += 6 * player.lstick.Y;


      // hit is true only on the frame the button goes down, so holding the button fires once.
      if (player.firebutton.hit)
      {
        new_shot ();
      }
    }

    void new_explosion (sprite_class s)
    {
      if (numexplosions == maxnumexplosions) return;
      int ex = numexplosions;
      explosion[ex] = new explosion_class (shipsize);
      explosion[ex].pos = s.pos;
      explosion[ex].rot = s.rot;
      numexplosions++;
    }

    /// <summary>
    /// Runs after s is marked dead. If no ship is still alive, s becomes the spinout instead of
    /// exploding, and ship[0] takes its position and heading to carry the spinout's straight-line
    /// motion. The spinout's spin is +10 or -10 degrees per frame, with the sign taken from
    /// Math.Sin of sinx read as radians.
    /// </summary>
    void lastship_check (ship_class s)
    {
      bool lastship = true;

      for (int n = 0; n < numships; n++)
        if (ship[n].alive)
        {
          lastship = false;
          break;
        }

      if (lastship)
      {
        spinout_ship = new ship_class (s.type, shipsize);
        spinout_ship.pos = s.pos;
        spinout_ship.rot = s.rot;
        spinout_ship.shield = 0;
        spinout_ship.lifespan = ((Math.Sin (sinx) > 0) ? maxangle : -maxangle);
        spinout_ship.visible = true;

        ship[0].pos = s.pos;
        ship[0].rot = s.rot;
      }
      else
        new_explosion (s);
    }

    void hit_ship (ship_class s)
    {
      // A shield absorbs one hit and is then used up.
      if (s.shield > 0)
        s.shield--;
      else
      {
        s.alive = false;
        s.visible = false;
        lastship_check (s);
      }
    }

    void shot_check (bullet_class s)
    {
      if (!s.visible) return;
      // A shot hits when it is within shipsize - 4 = 36 pixels of a living ship's origin.
      double a = shipsize - 4;

      for (int n = 0; n < numships; n++)
        if (dist (s.pos, ship[n].pos) < a && ship[n].alive)
        {
          s.visible = false;
          hit_ship (ship[n]);
        }
    }

    /// <summary>
    /// ship[0] flies straight at ship speed while the spinout copies its position and spins; the
    /// spinout ends once ship[0] leaves the field.
    /// </summary>
    void move_spinout_ship ()
    {
      ship[0].pos += pol2cart (ship[0].rot, shipspeed);
      spinout_ship.pos = ship[0].pos;
      spinout_ship.rot += spinout_ship.lifespan;
      spinout_ship.rot %= 360;
      if (offscreen (ship[0]))
        spinout_ship.visible = false;
    }

    void go ()
    {
      if (all_invisible ()) reset ();

      move_player ();

      // While the spinout runs, the fleet, launch and sinx all stay frozen.
      if (spinout_ship.visible)
        move_spinout_ship ();
      else
      {
        for (int n = 0; n < numships; n++)
          move_ship (ship[n], sinx);

        launch++;
        sinx++;
        sinx %= 240;
      }

      for (int n = 0; n < numbullets; n++)
        move_bullet (bullet[n]);

      for (int n = 0; n < numshots; n++)
      {
        // Shots move before their hit test, so hits use the new position.
        move_bullet (shot[n]);
        shot_check (shot[n]);
      }

    }

    protected override void Update (GameTime gameTime)
    {
      if (GamePad.GetState (PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
        this.Exit ();
      go ();
      base.Update (gameTime);
    }

    void draw_maingame_screen ()
    {
      // Non-premultiplied blending lets explosion alpha fade their colours; later draws cover
      // earlier ones, so shots appear on top.
      GraphicsDevice.SetRenderTarget (maingame_screen);
      GraphicsDevice.Clear (Color.DimGray);

      spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.NonPremultiplied);

      player.draw (spriteBatch, all_textures);

      for (int n = 0; n < numships; n++)
        ship[n].draw_ship (spriteBatch, all_textures);

      spinout_ship.draw_ship (spriteBatch, all_textures);

      for (int n = 0; n < numbullets; n++)
        bullet[n].draw_bullet (spriteBatch, all_textures);

      for (int n = 0; n < numexplosions; n++)
        explosion[n].draw_explosion (spriteBatch, all_textures);

      for (int n = 0; n < numshots; n++)
        shot[n].draw_bullet (spriteBatch, all_textures);

      spriteBatch.End ();

      GraphicsDevice.SetRenderTarget (null);
    }

    protected override void Draw (GameTime gameTime)
    {
      draw_maingame_screen ();

      GraphicsDevice.Clear (Color.CornflowerBlue);

      spriteBatch.Begin ();

      Rectangle r;
      // Centres the field in the window; at 1280x720 that is (1280 - 640) / 2 = 320 across and
      // (720 - 640) / 2 = 40 down.
      r.X = GraphicsDevice.Viewport.Width / 2 - maingame_size / 2;
      r.Y = GraphicsDevice.Viewport.Height / 2 - maingame_size / 2;
      r.Width = maingame_size;
      r.Height = maingame_size;
      spriteBatch.Draw (maingame_screen, r, Color.White);

      spriteBatch.End ();

      base.Draw (gameTime);
    }
  }
}
