/*
 * Adds afterburner, cruise control and sonic boom behaviour to aircraft whose model hashes are
 * listed in an XML file. The constructor loads the list of hashes and the general settings, and
 * OnTick then runs mainFeature every frame while the player is in a listed, driveable vehicle with
 * the mod enabled. mainFeature keeps its per-flight state in fields (afterburner flag, kick-in
 * timer, previous velocity, effect opacity, boom counters), and OnTick clears that state when the
 * player leaves the aircraft. Per-vehicle settings are reread from the XML on each entry into a
 * vehicle, and a control combination in OnKeyDown appends the current model to both the list and
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using NAudio.Wave;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

public class Super_Sonic : Script
{
    private const string ScriptName = "Super Sonic";
    private const string ScriptVer = "1.9.2b";
    private const string ScriptAuthor = "Welvetra";
    /// <summary>
    /// Relative path used by every XML read and write; the root element is supersonicmod, holding
    /// vehicle elements keyed by an id attribute and an optional general_settings element.
    /// </summary>
    private const string scriptXMLSettings = "scripts//Super_Sonic//Super_Sonic_aircrafts.xml";

    /// <summary>
    /// Gate for the sonic boom sequence: cleared after n_smoke puffs and set again only once speed
    /// drops below MACH, so one crossing gives one sequence.
    /// </summary>
    private bool smoke_effect_available = true;

    /// <summary>
    /// Opacity applied each frame to the heat effects; it climbs with throttle up under afterburner
    /// and falls with throttle down or at low speed.
    /// </summary>
    private float Alpha;
    private int i_smoke;
    private long Timesmoke;
    /// <summary>
    /// Exhaust bone names tried in order; bones a model lacks return index -1 and are skipped, so
    /// an aircraft gets one heat effect per bone it has.
    /// </summary>
    private readonly List<string> Bones = new List<string>() { "afterburner", "exhaust", "exhaust_2", "exhaust_3", "exhaust_4", "exhaust_5", "exhaust_6", "exhaust_7" };
    private readonly List<int> PTFXhandles_heat = new List<int>();
    private readonly List<int> PTFXhandles_flame = new List<int>();
    private List<string> AircraftList;

    /// <summary>
    /// Speed threshold for the sonic boom and the unit for v_max, compared directly with
    /// Aircraft.Speed.
    /// </summary>
    private const float MACH = 340.29f;

    /// <summary>
    /// Puffs per boom sequence and the gap between them in milliseconds: with 2 and 750, the second
    /// puff follows the first by at least 750 ms.
    /// </summary>
    private int n_smoke = 2;
    private long SmokeInterval = 750;

    private bool MOD_ENABLED_FOR_AIRCRAFT = true;
    /// <summary>
    /// Multiplier of MACH read from v_max; the default 1.2 gives Vmax = 1.2 × 340.29 ≈ 408.35.
    /// </summary>
    private float MACH_MULTIPLIER = 1.2f;
    private float Vmax = 500f;
    /// <summary>
    /// Aircraft velocity stored at the end of the previous mainFeature call; its length is the base
    /// for every acceleration, deceleration and cruise speed set.
    /// </summary>
    private Vector3 Vecbef = new Vector3(0, 0, 0);
    private float ACCELERATION_MULTIPLIER = 1;
    private float AFTERBURNER_HEAT_EFFECT_MULTIPLIER = 1;
    private float AFTERBURNER_MIN_SPEED = 66.67f;
    private bool AFTERBURNER_KICK_IN_SOUND = true;
    private bool AFTERBURNER_HEAT_EFFECT = true;
    private bool SUPER_SONIC_BOOM_ANIMATION = true;
    private bool SUPER_SONIC_BOOM_SOUND = true;
    private bool ENGINE_NEVER_SHUTS_DOWN = false;
    private bool CRUISE_CONTROL_MODE = true;
    private bool ALSO_WORK_WITH_LANDING_GEAR_DOWN = true;
    private float MAX_HEIGHT = 16000;
    /// <summary>
    /// Milliseconds throttle must be held, at or above AFTERBURNER_MIN_SPEED, before the
    /// afterburner engages.
    /// </summary>
    private long KickInDelay = 2500;

    private Vehicle Aircraft;
    private bool afterBurnerActive;

    private bool TimerStarted;
    private long StartTime;

    private bool isHoverModeActive;

    private bool isPedInsideAVehicle_current;
    private bool isPedInsideAVehicle_bef;

    /// <summary>
    /// Tick count of the last add-aircraft combination, used to ignore repeats within 500 ms.
    /// </summary>
    private long addAircraftKeysLastTime;

    public Super_Sonic()
    {
        Tick += OnTick;
        KeyDown += OnKeyDown;
        Aborted += OnAborted;

        // declare vmax for the first time
        Vmax = MACH_MULTIPLIER * MACH;

        // declare an empty aircraft list
        AircraftList = new List<string>();
        // The XML file must exist here; a load failure is not caught and propagates out of the
        // constructor.
        initAircraftList();

        // find general settings
        initGeneralSettings();

        if (Game.Player.Character.IsInVehicle())
        {
            // Covers a script load while the player already sits in a vehicle, since OnTick only
            // reloads settings on an entry it sees.
            applyXmlValues(Game.Player.Character.CurrentVehicle);
        }
    }

    private void afterburnerExhaustHeatEffect()
    {
        // "scr_mp_creator" and "core
        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_mp_creator");
        // Script.Wait(0) yields one frame per check, so this call does not return until the asset
        // is loaded and mainFeature stalls meanwhile.
        while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "scr_mp_creator"))
        {
            Script.Wait(0);
        }
        
        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "core");
        while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "core"))
        {
            Script.Wait(0);
        }

        // Effects of an earlier activation are removed before refilling, so a repeated activation
        // keeps only the newest ones.
        removePTFX();
        foreach (string b in Bones)
        {
            if (Aircraft.GetBoneIndex(b) != -1)
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_mp_creator");
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_mp_creator");
                // Each looped effect is attached to the bone and turned 180 degrees; with the
                // default multiplier the scale is 2.5. The handle is kept so the opacity loop and
                // removePTFX can reach it.
                int ptfxHandle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, "scr_mp_intro_plane_exhaust", Aircraft, 0, 0, 0, 180f, 0, 0, Aircraft.GetBoneIndex(b), 2.5f * AFTERBURNER_HEAT_EFFECT_MULTIPLIER, 0, 0, 0);
                PTFXhandles_heat.Add(ptfxHandle);
            }
        }
    }

    private void smokeAnims()
    {
        // Three puffs at fixed offsets from the aircraft: one at (0, 7, 10) and a pair at x = -4
        // and 4 with y = 2, all scale 10.
        smokeNatives(0, 7, 10, 0, 0, 180, 10);
        smokeNatives(-4, 2, 10, 0, 0, 180, 10);
        smokeNatives(4, 2, 10, 0, 0, 180, 10);
    }

    private void smokeNatives(float offsetX, float offsetY, float offsetZ, float rotX, float rotY, float rotZ, float scale)
    {
        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_recartheft");
        Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_recartheft");
        Function.Call(Hash.SET_PARTICLE_FX_NON_LOOPED_COLOUR, 250f, 250f, 250f);
        Function.Call(Hash.SET_PARTICLE_FX_NON_LOOPED_ALPHA, 0.1333f);
        // A one-shot effect: it is not tracked in any handle list and needs no removal.
        Function.Call(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY, "scr_wheel_burnout", Aircraft, offsetX, offsetY, offsetZ, rotX, rotY, rotZ, scale, 0, 0, 0);
    }

    private void processSonicBoomEffectLogic()
    {
        // super sonic boom
        if (Aircraft.Speed >= MACH && smoke_effect_available && Environment.TickCount >= Timesmoke + SmokeInterval)
        {
            // super sonic boom animation
            if (SUPER_SONIC_BOOM_SOUND && i_smoke == 0)
            {
                playSonicBoomSound();
            }
            if (SUPER_SONIC_BOOM_ANIMATION)
            {
                smokeAnims();
            }
            Timesmoke = Environment.TickCount;
            i_smoke++;
            // Trace with n_smoke 2: puff one sets i_smoke to 1, puff two 750 ms later sets it to
            // 2, which closes the gate and resets the counters.
            if (i_smoke >= n_smoke)
            {
                smoke_effect_available = false;
                i_smoke = 0;
                Timesmoke = 0;
            }
        }
        // Dropping below MACH reopens the gate, so the next crossing starts a fresh sequence.
        if (Aircraft.Speed < MACH)
        {
            smoke_effect_available = true;
            i_smoke = 0;
            Timesmoke = 0;
        }
    }

    private void playSonicBoomSound()
    {
        // Next(1, 5) excludes the upper bound, giving Boom_1.wav to Boom_4.wav.
        int filenumber = new Random().Next(1, 5);
        string filename = "Boom_" + Convert.ToString(filenumber) + ".wav";
        WaveChannel32 stream = new WaveChannel32(new WaveFileReader("scripts/Super_Sonic/" + filename));
        DirectSoundOut output = new DirectSoundOut();
        stream.Volume = 1.0f;
        output.Init(stream);
        // the file and the device are released once the sound has played
        output.PlaybackStopped += (sender, e) => { output.Dispose(); stream.Dispose(); };
        output.Play();
    }

    private void playAfterBurnerKickInSound()
    {
        // Played at 0.3 volume against 1.0 for the boom.
        var stream = new WaveChannel32(new WaveFileReader("scripts/Super_Sonic/THRUST.wav"));
        var output = new DirectSoundOut();
        stream.Volume = 0.3f;
        output.Init(stream);
        // the file and the device are released once the sound has played
        output.PlaybackStopped += (sender, e) => { output.Dispose(); stream.Dispose(); };
        output.Play();
    }

    private void removePTFX()
    {
        foreach (int ptfx in PTFXhandles_heat)
        {
            Function.Call(Hash.REMOVE_PARTICLE_FX, ptfx, false);
        }
        // Clearing the lists matters because the per-frame opacity loops would otherwise keep
        // addressing removed handles.
        PTFXhandles_heat.Clear();

        foreach (int ptfx in PTFXhandles_flame)
        {
            Function.Call(Hash.REMOVE_PARTICLE_FX, ptfx, false);
        }
        PTFXhandles_flame.Clear();
    }

    private void initAircraftList()
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(scriptXMLSettings);
        XmlNodeList aircraftNodes = xmldoc.SelectNodes("/supersonicmod/vehicle");
        foreach (XmlNode aircraftNode in aircraftNodes)
        {
            // Ids are stored as strings and matched against Model.Hash.ToString(); a vehicle
            // element without an id attribute throws here.
            AircraftList.Add(aircraftNode.Attributes["id"].Value);
        }
        GC.Collect();
    }

    private void addAircraftToXml(Vehicle vehicle)
    {
        // The new entry is written with the same defaults applyDefaultSettingValues sets in
        // memory; v_max is stored as a multiplier of MACH, not a speed.
        XDocument doc = XDocument.Load(scriptXMLSettings);
        XElement newAircraft = new XElement("vehicle");
        newAircraft.Add(
            new XAttribute("id", vehicle.Model.Hash.ToString()),
            new XElement("name", vehicle.FriendlyName),
            new XElement("mod_enabled_for_aircraft", "True"),
            new XElement("afterburner_heat_effect", "True"),
            new XElement("afterburner_kick_in_sound", "True"),
            new XElement("super_sonic_boom_animation", "True"),
            new XElement("super_sonic_boom_sound", "True"),
            new XElement("v_max", "1.2"),
            new XElement("acceleration_multiplier", "1.0"),
            new XElement("afterburner_heat_effect_multiplier", "1.0"),
            new XElement("afterburner_min_speed", "66.67"),
            new XElement("engine_never_shuts_down", "False"),
            new XElement("cruise_control_mode", "True"),
            new XElement("max_height", "16000")
            );
        // Requires the supersonicmod root; the whole file is rewritten on save.
        doc.Element("supersonicmod").Add(newAircraft);
        doc.Save(scriptXMLSettings);
    }

    /// <summary>
    /// These numbers mirror the strings written by addAircraftToXml, so a changed default must be
    /// changed in both places to keep file and running values equal.
    /// </summary>
    private void applyDefaultSettingValues()
    {
        MOD_ENABLED_FOR_AIRCRAFT = true;
        MACH_MULTIPLIER = 1.2f;
        Vmax = MACH_MULTIPLIER * MACH;
        ACCELERATION_MULTIPLIER = 1;
        AFTERBURNER_HEAT_EFFECT_MULTIPLIER = 1;
        AFTERBURNER_MIN_SPEED = 66.67f;
        AFTERBURNER_KICK_IN_SOUND = true;
        AFTERBURNER_HEAT_EFFECT = true;
        SUPER_SONIC_BOOM_ANIMATION = true;
        SUPER_SONIC_BOOM_SOUND = true;
        ENGINE_NEVER_SHUTS_DOWN = false;
        CRUISE_CONTROL_MODE = true;
        MAX_HEIGHT = 16000f;
        initGeneralSettings();
    }

    /// <summary>
    /// When the model has no vehicle entry, nothing is assigned and the values of the previously
    /// loaded vehicle stay in effect.
    /// </summary>
    private void applyXmlValues(Vehicle vehicle)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(scriptXMLSettings);
        XmlNode node;
        // Every listed child must be present and parse; a missing node or bad text throws.
        // bool.Parse takes True or False in any case, and floats use invariant culture, so the
        // decimal separator is a dot.
        if (doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']") != null)
        {
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/mod_enabled_for_aircraft");
            MOD_ENABLED_FOR_AIRCRAFT = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/v_max");
            MACH_MULTIPLIER = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            Vmax = MACH_MULTIPLIER * MACH;
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/afterburner_heat_effect");
            AFTERBURNER_HEAT_EFFECT = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/afterburner_kick_in_sound");
            AFTERBURNER_KICK_IN_SOUND = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/super_sonic_boom_animation");
            SUPER_SONIC_BOOM_ANIMATION = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/super_sonic_boom_sound");
            SUPER_SONIC_BOOM_SOUND = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/acceleration_multiplier");
            ACCELERATION_MULTIPLIER = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/afterburner_heat_effect_multiplier");
            AFTERBURNER_HEAT_EFFECT_MULTIPLIER = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/afterburner_min_speed");
            AFTERBURNER_MIN_SPEED = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/engine_never_shuts_down");
            ENGINE_NEVER_SHUTS_DOWN = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/cruise_control_mode");
            CRUISE_CONTROL_MODE = bool.Parse(node.InnerText);
            node = doc.SelectSingleNode("/supersonicmod/vehicle[@id='" + vehicle.Model.Hash.ToString() + "']/max_height");
            MAX_HEIGHT = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }
        doc = null;
        node = null;
        GC.Collect();
    }

    /// <summary>
    /// Only also_work_with_landing_gear_down is global; it is read here once and again whenever
    /// defaults are applied, not per vehicle.
    /// </summary>
    private void initGeneralSettings()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(scriptXMLSettings);
        if (doc.SelectSingleNode("/supersonicmod/general_settings") != null)
        {
            XmlNode node = doc.SelectSingleNode("/supersonicmod/general_settings/also_work_with_landing_gear_down");
            ALSO_WORK_WITH_LANDING_GEAR_DOWN = bool.Parse(node.InnerText);
        }
    }

    private void mainFeature()
    {
        if (Game.IsControlJustPressed(0, GTA.Control.VehicleFlyVerticalFlightMode))
        {
            isHoverModeActive = !isHoverModeActive;
        }

        // Assigning Aircraft here is what lets OnTick later detect an exit, since it checks
        // Aircraft for null.
        Aircraft = Game.Player.Character.CurrentVehicle;

        if (ENGINE_NEVER_SHUTS_DOWN)
        {
            Aircraft.EngineRunning = true;
        }

        // Runs before any speed is changed this frame, so the boom reacts to the speed the game
        // reports.
        processSonicBoomEffectLogic();

        // Slowing to the minimum speed drops the afterburner; it then must kick in again through
        // the timer below.
        if (Aircraft.Speed <= AFTERBURNER_MIN_SPEED)
        {
            afterBurnerActive = false;
        }

        // max speed limit
        Aircraft.MaxSpeed = Vmax;

        // At or above MAX_HEIGHT the engine is cut and the acceleration below is skipped, which
        // stops further climbing under afterburner.
        if (Aircraft.Position.Z >= MAX_HEIGHT)
        {
            Aircraft.EngineRunning = false;
        }

        if (afterBurnerActive)
        {
            // cruise control acceleration
            if (Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleUp))
            {
                if (ALSO_WORK_WITH_LANDING_GEAR_DOWN || Aircraft.LandingGear == VehicleLandingGear.Retracted)
                {
                    // increase speed as if we have an acceleration force
                    if (!(Aircraft.Position.Z >= MAX_HEIGHT))
                    {
                        // Speed grows by 25 × ACCELERATION_MULTIPLIER per second from the last
                        // frame's velocity; at 60 fps and multiplier 1 that is about 0.42 per
                        // frame.
                        Aircraft.Speed = Vecbef.Length() + (25 * Game.LastFrameTime) * (ACCELERATION_MULTIPLIER);
                    }

                    // increase part particle opacity gradually -> opacity = 1
                    if (Alpha <= 1f)
                    {
                        // At a third of the frame time per frame, opacity goes from 0 to 1 in
                        // about three seconds.
                        Alpha += Game.LastFrameTime / 3;
                    }
                }
            }
            
            // cruise control deceleration
            if (Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleDown) && Aircraft.Speed >= AFTERBURNER_MIN_SPEED)
            {
                if (ALSO_WORK_WITH_LANDING_GEAR_DOWN || Aircraft.LandingGear == VehicleLandingGear.Retracted)
                {
                    // decrease speed as if we have a decelleration force
                    Aircraft.Speed = Vecbef.Length() - (25 * Game.LastFrameTime) * (ACCELERATION_MULTIPLIER);

                    // decrease part particle opacity gradually -> opacity = 0
                    if (Alpha >= 0f)
                    {
                        Alpha -= Game.LastFrameTime / 3;
                    }
                }
            }

            // maintain cruise velocity
            if (CRUISE_CONTROL_MODE && !(Aircraft.Position.Z >= MAX_HEIGHT) && !Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleDown) && !Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleUp) && Aircraft.Speed >= AFTERBURNER_MIN_SPEED)
            {
                if (ALSO_WORK_WITH_LANDING_GEAR_DOWN || Aircraft.LandingGear == VehicleLandingGear.Retracted)
                {
                    // With neither throttle pressed, speed is pinned to last frame's magnitude,
                    // which holds the afterburner speed without input.
                    Aircraft.Speed = Vecbef.Length();
                }
            }
        }

        // check afterburner state
        if (!afterBurnerActive && Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleUp))
        {
            // With gear down and the landing-gear option off, the timer is cleared, so the delay
            // restarts once the gear is up.
            if (ALSO_WORK_WITH_LANDING_GEAR_DOWN || Aircraft.LandingGear == VehicleLandingGear.Retracted)
            {
                // timer to kick in delay for afterburner
                if (!TimerStarted)
                {
                    TimerStarted = true;
                    StartTime = Environment.TickCount;
                }
                else if (Environment.TickCount >= StartTime + KickInDelay && Aircraft.Speed >= AFTERBURNER_MIN_SPEED)
                {
                    afterBurnerActive = true;

                    if (AFTERBURNER_KICK_IN_SOUND)
                    {
                        playAfterBurnerKickInSound();
                    }

                    if (AFTERBURNER_HEAT_EFFECT)
                    {
                        // May wait several frames while particle assets load; afterBurnerActive is
                        // already set before it.
                        afterburnerExhaustHeatEffect();
                    }

                    TimerStarted = false;
                }
            }
            else
            {
                TimerStarted = false;
            }
        }
        // reset timer
        else
        {
            // Releasing throttle before engagement discards the elapsed time.
            TimerStarted = false;
        }

        // decrease particle opacity -> 0 if no afterburner
        if (Aircraft.Speed <= AFTERBURNER_MIN_SPEED && Alpha >= 0f)
        {
            Alpha -= Game.LastFrameTime / 3;
        }

        foreach (int ptfxeffect in PTFXhandles_heat)
        {
            Function.Call(Hash.SET_PARTICLE_FX_LOOPED_ALPHA, ptfxeffect, Alpha);
        }
        foreach (int ptfxeffect in PTFXhandles_flame)
        {
            Function.Call(Hash.SET_PARTICLE_FX_LOOPED_ALPHA, ptfxeffect, Alpha);
        }

        // store vector position for future usage
        Vecbef = Aircraft.Velocity;
    }

    #region

    private void OnTick(object sender, EventArgs e)
    {
        foreach (int ptfxeffect in PTFXhandles_flame)
        {
            Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, ptfxeffect, "throttle", Aircraft.Acceleration, 0);
        }

        // Runs once per exit: Aircraft is only non-null after mainFeature has run, and it is set
        // to null here.
        if (!Game.Player.Character.IsInVehicle() && Aircraft != null)
        {
            // remove PTFX if we are not riding an aircraft
            removePTFX();

            // this reset is specially needed in the mid of afterburner with higher speeds and immediate exit from the aircraft
            Alpha = 0f;

            // after exit
            afterBurnerActive = false;
            TimerStarted = false;
            StartTime = 0;
            smoke_effect_available = true;
            i_smoke = 0;
            Timesmoke = 0;
            Aircraft = null;
        }

        if (Game.Player.Character.IsInVehicle())
        {
            // Settings such as MOD_ENABLED_FOR_AIRCRAFT come from the last applyXmlValues call; on
            // the tick of entry mainFeature runs before the reload below.
            if (AircraftList.Contains(Game.Player.Character.CurrentVehicle.Model.Hash.ToString()) && Game.Player.Character.CurrentVehicle.IsDriveable && MOD_ENABLED_FOR_AIRCRAFT)
            {
                mainFeature();
            }
        }

        // detection of entering/exiting from a vehicle
        isPedInsideAVehicle_current = Function.Call<bool>(Hash.IS_PED_IN_ANY_VEHICLE, Game.Player.Character, 0);

        // update settings from xml on entering a vehicle
        if (!isPedInsideAVehicle_bef && isPedInsideAVehicle_current)
        {
            applyXmlValues(Game.Player.Character.CurrentVehicle);
        }

        isPedInsideAVehicle_bef = isPedInsideAVehicle_current;
    }

    private void OnAborted(object sender, EventArgs eventArgs)
    {
        // Removes the looped effects when the script stops, so they do not stay attached to the
        // aircraft.
        removePTFX();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // on the add-aircraft control combination add current vehicle id to the aircraft list and to the XML file
        if (Game.IsControlPressed(0, GTA.Control.LookBehind) && Game.IsControlPressed(0, GTA.Control.Jump) && Game.IsControlPressed(0, GTA.Control.VehicleFlyThrottleUp) && addAircraftKeysLastTime + 500 <= Environment.TickCount)
        {
            if (Game.Player.Character.IsInVehicle())
            {
                // Duplicates are refused by model hash, so each model appears once in memory.
                if (!AircraftList.Contains(Game.Player.Character.CurrentVehicle.Model.Hash.ToString()))
                {
                    AircraftList.Add(Game.Player.Character.CurrentVehicle.Model.Hash.ToString());
                    addAircraftToXml(Game.Player.Character.CurrentVehicle);
                    // The new entry isn't reread, so in-memory values are reset to match the
                    // defaults it was written with; the general settings are reread.
                    applyDefaultSettingValues();
                    UI.Notify("~b~Added vehicle to supported aircrafts for Super Sonic mod.");
                }
                else
                {
                    UI.Notify("~b~This vehicle is already part of the supported aircrafts for Super Sonic mod.");
                }
                
            }
            // Updated even when the player is not in a vehicle, which still starts the 500 ms
            // pause.
            addAircraftKeysLastTime = Environment.TickCount;
        }
    }
    #endregion
}
