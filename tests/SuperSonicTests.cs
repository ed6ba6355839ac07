using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

// the settings file
public class SettingsTests : ScriptTest
{
    [Fact]
    public void EnteringListedAircraftAppliesItsEntryAndUnlistedIsLeftAlone()
    {
        SetSetting("v_max", "1.5");
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet);
        // The entry is read at the end of the first frame in the vehicle.
        script.RaiseTick();
        script.RaiseTick();
        // v_max counts in Mach: 1.5 × 340.29 ≈ 510.4 m/s.
        Assert.Equal(1.5f * MACH, jet.MaxSpeed);

        Game.Player.Character.CurrentVehicle = null;
        script.RaiseTick();
        Vehicle other = Enter(12345);
        script.RunFrames(100);
        Assert.Equal(float.PositiveInfinity, other.MaxSpeed);
    }

    [Fact]
    public void DisabledAircraftSeatedAtStartIsLeftAlone()
    {
        SetSetting("mod_enabled_for_aircraft", "False");
        Vehicle jet = Enter(Jet);
        Super_Sonic script = new Super_Sonic();
        script.RaiseTick();
        // Seated before the script starts, the disabled jet is still untouched after a tick.
        Assert.Equal(float.PositiveInfinity, jet.MaxSpeed);
    }
}

// the afterburner and the rules it rests on
public class AfterburnerTests : ScriptTest
{
    [Fact]
    public void KicksInAfterTheDelayWithHeatOnEachExhaustThenAcceleratesToTheCap()
    {
        // A large multiplier lets the speed reach its cap within the last 600 ms.
        SetSetting("acceleration_multiplier", "100");
        Vehicle jet = Enter(Jet, "exhaust", "wing", "exhaust_2");
        Super_Sonic script = new Super_Sonic();
        jet.Speed = 300;
        Game.Hold(GTA.Control.VehicleFlyThrottleUp);
        script.RunFrames(2300);
        // At 2.3 s the delay has not passed: no heat, and the speed is still 300.
        Assert.Empty(Function.LiveEffects);
        Assert.Equal(300f, jet.Speed);

        script.RunFrames(600);
        // One heat effect per exhaust bone and none on wing; the capped speed is 1.2 × 340.29 ≈
        // 408.3 m/s.
        Assert.Equal(2, Function.LiveEffects.Count);
        Assert.Equal(1.2f * MACH, jet.Speed);
    }

    [Fact]
    public void CruiseHoldsLastFrameSpeedWithoutThrottle()
    {
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet);
        KickIn(script, jet);
        Game.Release(GTA.Control.VehicleFlyThrottleUp);
        script.RaiseTick();
        float cruise = jet.Speed;
        // the game's drag
        jet.Speed = 250;
        script.RaiseTick();
        // The tick puts back the speed recorded on the tick after release.
        Assert.Equal(cruise, jet.Speed);
    }

    [Fact]
    public void AboveMaxHeightTheEngineIsCutAndSpeedNotRaised()
    {
        SetSetting("max_height", "1000");
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet);
        KickIn(script, jet);
        jet.Position = new Vector3(0, 0, 1000);
        float speed = jet.Speed;
        script.RunFrames(200);
        // A height equal to max_height already counts as too high.
        Assert.False(jet.EngineRunning);
        Assert.Equal(speed, jet.Speed);
    }

    [Fact]
    public void WithoutTheLandingGearSettingOnlyGearUpBoostsAndSlows()
    {
        SetSetting("also_work_with_landing_gear_down", "False");
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet, "exhaust");
        jet.LandingGear = VehicleLandingGear.Deployed;
        KickIn(script, jet);
        // With gear down and the setting off there is no heat even past the delay.
        Assert.Empty(Function.LiveEffects);

        jet.LandingGear = VehicleLandingGear.Retracted;
        script.RunFrames(2700);
        // Throttle is still held from KickIn, so gear up brings the single exhaust's heat.
        Assert.Single(Function.LiveEffects);
        Game.Release(GTA.Control.VehicleFlyThrottleUp);
        Game.Hold(GTA.Control.VehicleFlyThrottleDown);
        float speed = jet.Speed;
        script.RunFrames(200);
        Assert.True(jet.Speed < speed);

        jet.LandingGear = VehicleLandingGear.Deployed;
        speed = jet.Speed;
        script.RunFrames(200);
        // With gear down again, neither boost nor braking changes the speed.
        Assert.Equal(speed, jet.Speed);
    }

    [Fact]
    public void SecondKickInReplacesTheHeatEffects()
    {
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet, "exhaust", "exhaust_2");
        KickIn(script, jet);
        jet.Speed = 50;
        script.RaiseTick();
        KickIn(script, jet);
        // Still two, not four: the second kick-in does not add to the first pair.
        Assert.Equal(2, Function.LiveEffects.Count);
    }
}

// the sonic boom
public class SonicBoomTests : ScriptTest
{
    [Fact]
    public void CrossingMachPuffsTwiceThenRearmsBelowMach()
    {
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet);
        jet.Speed = 350;
        script.RunFrames(300);
        // 350 m/s is above Mach, so three one-shot effects start within 300 ms, and three more by
        // 1.5 s.
        Assert.Equal(3, Function.OneShotEffects);
        script.RunFrames(1200);
        Assert.Equal(6, Function.OneShotEffects);

        jet.Speed = 300;
        script.RaiseTick();
        jet.Speed = 350;
        script.RaiseTick();
        // Dropping below Mach for one tick rearms the boom, and the next crossing starts three at
        // once.
        Assert.Equal(9, Function.OneShotEffects);
    }

    [Fact]
    public void WithoutTheAnimationTheBoomSoundsOncePerCrossing()
    {
        SetSetting("super_sonic_boom_animation", "False");
        Vehicle jet = Enter(Jet);
        Super_Sonic script = new Super_Sonic();
        jet.Speed = 350;
        script.RaiseTick();
        // a second play would fail to open the removed files
        foreach (string boom in Directory.GetFiles(SettingsFolder, "Boom_*.wav"))
        {
            File.Delete(boom);
        }
        script.RunFrames(1500);
        // No particle puff starts at all when the animation setting is False.
        Assert.Equal(0, Function.OneShotEffects);
    }
}

// clean-up
public class CleanUpTests : ScriptTest
{
    [Fact]
    public void LeavingAndAbortingRemoveTheEffects()
    {
        Super_Sonic script = new Super_Sonic();
        Vehicle jet = Enter(Jet, "exhaust");
        KickIn(script, jet);
        Assert.Single(Function.LiveEffects);
        Game.Player.Character.CurrentVehicle = null;
        script.RaiseTick();
        // One tick on foot removes the heat effect.
        Assert.Empty(Function.LiveEffects);

        Game.Player.Character.CurrentVehicle = jet;
        KickIn(script, jet);
        Assert.Single(Function.LiveEffects);
        script.RaiseAborted();
        // Aborted removes it with no further tick.
        Assert.Empty(Function.LiveEffects);
    }
}

// adding an aircraft
public class AddAircraftTests : ScriptTest
{
    [Fact]
    public void KeyCombinationAddsTheVehicleOnceAndNothingOnFoot()
    {
        Super_Sonic script = new Super_Sonic();
        Game.Hold(GTA.Control.LookBehind);
        Game.Hold(GTA.Control.Jump);
        Game.Hold(GTA.Control.VehicleFlyThrottleUp);
        Enter(12345);
        script.RaiseKeyDown(Keys.None);
        // With LookBehind, Jump and throttle up held, a key press adds the seated model under its
        // FriendlyName.
        Assert.Contains("Added vehicle", Notices.ToString());
        XElement entry = XDocument.Load(SettingsFile).Root.Elements("vehicle").Single(v => (string)v.Attribute("id") == "12345");
        Assert.Equal("Plane", (string)entry.Element("name"));
        Assert.Equal("False", (string)entry.Element("engine_never_shuts_down"));

        Thread.Sleep(600);
        // The presses are 600 ms apart in real time; the second one only reports the vehicle as
        // already listed.
        script.RaiseKeyDown(Keys.None);
        Assert.Contains("already part", Notices.ToString());

        Game.Player.Character.CurrentVehicle = null;
        Thread.Sleep(600);
        string notices = Notices.ToString();
        script.RaiseKeyDown(Keys.None);
        // On foot a press writes no notice.
        Assert.Equal(notices, Notices.ToString());
        // Two shipped entries plus the one added once.
        Assert.Equal(3, XDocument.Load(SettingsFile).Root.Elements("vehicle").Count());
    }
}
