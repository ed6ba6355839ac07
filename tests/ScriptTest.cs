using System;
using System.IO;
using System.Xml.Linq;
using GTA;
using GTA.Native;
using Xunit;

// The stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs each test in a new folder holding a copy of the build's scripts/ folder, with the stand-in reset.
public abstract class ScriptTest : IDisposable
{
    protected const int Jet = -1281684762;
    protected const float MACH = 340.29f;

    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string startFolder = Environment.CurrentDirectory;
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter Notices = new StringWriter();

    protected ScriptTest()
    {
        Directory.CreateDirectory(SettingsFolder);
        foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "Super_Sonic")))
        {
            File.Copy(file, Path.Combine(SettingsFolder, Path.GetFileName(file)));
        }
        Environment.CurrentDirectory = folder;
        Game.Player.Character.CurrentVehicle = null;
        foreach (GTA.Control control in Enum.GetValues(typeof(GTA.Control)))
        {
            Game.Release(control);
        }
        Function.LiveEffects.Clear();
        Function.OneShotEffects = 0;
        Console.SetOut(Notices);
    }

    protected string SettingsFolder
    {
        get { return Path.Combine(folder, "scripts", "Super_Sonic"); }
    }

    protected string SettingsFile
    {
        get { return Path.Combine(SettingsFolder, "Super_Sonic_aircrafts.xml"); }
    }

    // Sets one value of the jet's entry, or of the general settings when element names one.
    protected void SetSetting(string element, string value)
    {
        XDocument doc = XDocument.Load(SettingsFile);
        foreach (XElement e in doc.Root.Descendants(element))
        {
            if (e.Parent.Name == "general_settings" || (string)e.Parent.Attribute("id") == Jet.ToString())
            {
                e.Value = value;
            }
        }
        doc.Save(SettingsFile);
    }

    protected static Vehicle Enter(int hash, params string[] bones)
    {
        Vehicle vehicle = new Vehicle(hash, "Plane", bones);
        Game.Player.Character.CurrentVehicle = vehicle;
        return vehicle;
    }

    // Holds throttle up at 300 m/s until just past the kick-in delay.
    protected static void KickIn(Super_Sonic script, Vehicle vehicle)
    {
        vehicle.Speed = 300;
        Game.Hold(GTA.Control.VehicleFlyThrottleUp);
        script.RunFrames(2700);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Environment.CurrentDirectory = startFolder;
        Directory.Delete(folder, true);
    }
}
