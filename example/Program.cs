using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

// Does the game's part for Super_Sonic: reads typed commands, one per line, and drives the script.
public static class Program
{
    public static void Main()
    {
        // The script reads scripts/Super_Sonic/ from the working folder, where the build put it.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        Super_Sonic script = new Super_Sonic();
        // Here Game.Player.Character is one fixed Ped, so this reference stays valid while 'enter'
        // and 'leave' swap its CurrentVehicle.
        Ped player = Game.Player.Character;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Repeated spaces give no empty words, and a blank line gives none at all and is
            // skipped without a status line.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // Read before the command runs, so for 'enter' this is the previous vehicle and goes
            // unused.
            Vehicle vehicle = player.CurrentVehicle;
            try
            {
                switch (words[0])
                {
                    case "enter":
                        // For example 'enter -1281684762 Plane exhaust exhaust_2' seats a new
                        // vehicle with two bone names; too few words throw
                        // IndexOutOfRangeException, caught below.
                        player.CurrentVehicle = new Vehicle(int.Parse(words[1]), words[2], words.Skip(3).ToArray());
                        break;
                    case "leave":
                        player.CurrentVehicle = null;
                        break;
                    case "speed":
                        // The invariant culture makes '300.5' parse the same in every locale.
                        InVehicle(vehicle).Speed = float.Parse(words[1], CultureInfo.InvariantCulture);
                        break;
                    case "height":
                        Vector3 position = InVehicle(vehicle).Position;
                        vehicle.Position = new Vector3(position.X, position.Y, float.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "gear":
                        InVehicle(vehicle).LandingGear = words[1] == "up" ? VehicleLandingGear.Retracted
                            : words[1] == "down" ? VehicleLandingGear.Deployed
                            : throw new FormatException("gear takes up or down");
                        break;
                    case "hold":
                        // Takes a Control name such as VehicleFlyThrottleUp, matched
                        // case-sensitively; holding a control already held does not make it just
                        // pressed again.
                        Game.Hold((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1]));
                        break;
                    case "release":
                        Game.Release((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1]));
                        break;
                    case "key":
                        script.RaiseKeyDown(Keys.None);
                        break;
                    case "wait":
                        // Frames come about every 16 ms, so 'wait 100' gives roughly six ticks.
                        script.RunFrames(int.Parse(words[1]));
                        break;
                    case "abort":
                        script.RaiseAborted();
                        Console.WriteLine(Status(player));
                        return;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        continue;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only the four exception types in the filter are reported here; any other ends
                // the program.
                Console.WriteLine("bad command '" + line + "': " + e.Message);
                continue;
            }
            Console.WriteLine(Status(player));
        }
    }

    private static Vehicle InVehicle(Vehicle vehicle)
    {
        if (vehicle == null)
        {
            throw new ArgumentException("not in a vehicle");
        }
        return vehicle;
    }

    private static string Status(Ped player)
    {
        string effects = "looped effects " + Function.LiveEffects.Count + ", one-shot effects " + Function.OneShotEffects;
        Vehicle vehicle = player.CurrentVehicle;
        if (vehicle == null)
        {
            return "on foot, " + effects;
        }
        // Speeds get two decimals and height none; the default MaxSpeed prints as Infinity under
        // the invariant culture, and any gear other than Retracted shows as down.
        return string.Format(CultureInfo.InvariantCulture, "speed {0:0.00}, max speed {1:0.00}, engine {2}, gear {3}, height {4:0}, {5}",
            vehicle.Speed, vehicle.MaxSpeed, vehicle.EngineRunning ? "on" : "off",
            vehicle.LandingGear == VehicleLandingGear.Retracted ? "up" : "down", vehicle.Position.Z, effects);
    }
}
