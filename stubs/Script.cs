// Stand-in for the game's script host: the script base class, the game's state the script reads,
// and the host's part (raising the events, holding controls, setting the frame time).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        public static void Wait(int ms)
        {
            Thread.Sleep(ms);
        }

        // The host's part: one frame, frames for some milliseconds of real time, a key press, the stop.
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
            Game.EndFrame();
        }

        public void RunFrames(int ms)
        {
            Stopwatch clock = Stopwatch.StartNew();
            long last = 0;
            while (clock.ElapsedMilliseconds < ms)
            {
                Thread.Sleep(16);
                Game.LastFrameTime = (clock.ElapsedMilliseconds - last) / 1000f;
                last = clock.ElapsedMilliseconds;
                RaiseTick();
            }
        }

        public void RaiseKeyDown(Keys key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }

        public void RaiseAborted()
        {
            Aborted?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Game
    {
        private static readonly HashSet<Control> held = new HashSet<Control>();
        private static readonly HashSet<Control> justPressed = new HashSet<Control>();

        public static Player Player { get; } = new Player();

        public static float LastFrameTime { get; set; } = 1 / 60f;

        public static bool IsControlPressed(int index, Control control)
        {
            return held.Contains(control);
        }

        // True in the first frame a control is held.
        public static bool IsControlJustPressed(int index, Control control)
        {
            return justPressed.Contains(control);
        }

        public static void Hold(Control control)
        {
            if (held.Add(control))
            {
                justPressed.Add(control);
            }
        }

        public static void Release(Control control)
        {
            held.Remove(control);
            justPressed.Remove(control);
        }

        internal static void EndFrame()
        {
            justPressed.Clear();
        }
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();
    }

    public enum Control
    {
        Jump,
        LookBehind,
        VehicleFlyThrottleUp,
        VehicleFlyThrottleDown,
        VehicleFlyVerticalFlightMode
    }

    public static class UI
    {
        public static void Notify(string message)
        {
            Console.WriteLine(message);
        }
    }
}
