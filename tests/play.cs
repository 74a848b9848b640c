using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Xunit;

// One game at a time: MonoGame keeps one window and one SDL per process.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Garmada.Tests
{
  /// <summary>
  /// Runs the real Game1 in a window: arrange sets the scene before the first frame, and frame is
  /// called after the game's own Update of each frame, with its number, until it returns false.
  /// Games are kept undisposed, never finalized, since a game after a disposed one crashes natively.
  /// </summary>
  class play_component : GameComponent
  {
    Action<Game1> arrange;
    Func<Game1, int, bool> frame;
    static List<Game1> games = new List<Game1> ();
    int n;
    ExceptionDispatchInfo failure;

    play_component (Game1 g, Action<Game1> a, Func<Game1, int, bool> f) : base (g)
    {
      arrange = a;
      frame = f;
    }

    public override void Initialize ()
    {
      arrange ((Game1)Game);
    }

    /// <summary>
    /// A failed check ends the game and is thrown again once Run returns: thrown through the game
    /// loop, it would bring the next game down.
    /// </summary>
    public override void Update (GameTime gameTime)
    {
      try
      {
        if (frame ((Game1)Game, n++)) return;
      }
      catch (Exception e)
      {
        failure = ExceptionDispatchInfo.Capture (e);
      }
      Game.Exit ();
    }

    public static int run (Action<Game1> arrange, Func<Game1, int, bool> frame)
    {
      Game1 g = new Game1 ();
      games.Add (g);
      g.IsFixedTimeStep = false;
      play_component p = new play_component (g, arrange, frame);
      g.Components.Add (p);
      g.Run ();
      p.failure?.Throw ();
      return p.n;
    }

    public static T get<T> (Game1 g, string name)
    {
      return (T)typeof (Game1).GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (g);
    }

    public static void set (Game1 g, string name, object v)
    {
      typeof (Game1).GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue (g, v);
    }

    /// <summary>
    /// No wave starts while ship[0], the marker, is on the area, and with no ships none comes.
    /// </summary>
    public static void quiet (Game1 g)
    {
      get<ship_class[]> (g, "ship")[0].pos = new Vector2 (320, 320);
    }
  }
}
