// Stand-in for the game: the player's ped and the vehicles, holding plain state that the host sets.
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public class Ped
    {
        // The host seats the ped by setting it, and unseats it with null.
        public Vehicle CurrentVehicle { get; set; }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }
    }

    // A new vehicle stands still at height 0, engine on, gear up.
    public class Vehicle
    {
        private readonly List<string> bones;

        public Vehicle(int hash, string friendlyName, params string[] boneNames)
        {
            Model = new Model(hash);
            FriendlyName = friendlyName;
            bones = new List<string>(boneNames);
        }

        public Model Model { get; }
        public string FriendlyName { get; }
        public bool IsDriveable { get; set; } = true;
        public bool EngineRunning { get; set; } = true;
        public VehicleLandingGear LandingGear { get; set; } = VehicleLandingGear.Retracted;
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public float Acceleration { get; set; }
        public float MaxSpeed { get; set; } = float.PositiveInfinity;

        // Setting the speed points the velocity forward, kept within MaxSpeed.
        public float Speed
        {
            get { return Velocity.Length(); }
            set { Velocity = new Vector3(0, System.Math.Min(value, MaxSpeed), 0); }
        }

        // The index among the model's bone names, -1 when the model lacks it.
        public int GetBoneIndex(string boneName)
        {
            return bones.IndexOf(boneName);
        }
    }

    public struct Model
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }
    }

    public enum VehicleLandingGear
    {
        Deployed,
        Retracted
    }
}
