// Stand-in for the Xbox 360 controller that the game reads, which these machines lack. Loaded
// through DOTNET_STARTUP_HOOKS before the game's Main, it attaches one SDL virtual game controller,
// which MonoGame's GamePad reports as PlayerIndex.One, and sets it from lines on standard input:
// "stick X Y" (each -1 to 1, Y up as on a real stick), "a down", "a up", "back" ("back up" lets go).
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

public static class StartupHook
{
  const string sdl = "libSDL2-2.0.so.0";

  [DllImport (sdl)] static extern int SDL_InitSubSystem (uint flags);
  [DllImport (sdl)] static extern int SDL_JoystickAttachVirtual (int type, int naxes, int nbuttons, int nhats);
  [DllImport (sdl)] static extern IntPtr SDL_JoystickOpen (int device_index);
  [DllImport (sdl)] static extern int SDL_JoystickSetVirtualAxis (IntPtr joystick, int axis, short value);
  [DllImport (sdl)] static extern int SDL_JoystickSetVirtualButton (IntPtr joystick, int button, byte value);

  static IntPtr pad;

  public static void Initialize ()
  {
    attach ();
    new Thread (() =>
    {
      string line;
      while ((line = Console.ReadLine ()) != null)
        command (line);
    }) { IsBackground = true }.Start ();
  }

  /// <summary>
  /// Joystick and game-controller subsystems first; type 1 is a game controller with 6 axes and
  /// 15 buttons.
  /// </summary>
  public static void attach ()
  {
    SDL_InitSubSystem (0x200 | 0x2000);
    pad = SDL_JoystickOpen (SDL_JoystickAttachVirtual (1, 6, 15, 0));
  }

  static short axis (string v)
  {
    return (short)(double.Parse (v, CultureInfo.InvariantCulture) * 32767);
  }

  public static void command (string line)
  {
    string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 3 && w[0] == "stick")
    {
      // Axis 0 and 1 are the left stick; SDL's Y grows downward.
      SDL_JoystickSetVirtualAxis (pad, 0, axis (w[1]));
      SDL_JoystickSetVirtualAxis (pad, 1, (short)-axis (w[2]));
    }
    else if (w.Length > 0 && (w[0] == "a" || w[0] == "back"))
      // Button 0 is A, 4 is Back; a plain "back" presses it, "back up" lets it go.
      SDL_JoystickSetVirtualButton (pad, w[0] == "a" ? 0 : 4, (byte)(w.Length == 1 || w[1] == "down" ? 1 : 0));
    else
      Console.Error.WriteLine ("virtual pad: stick X Y, a down, a up or back");
  }
}
