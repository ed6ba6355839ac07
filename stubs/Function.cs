// Stand-in for the game's natives: particle assets, looped and one-shot effects, and the ped check.
using System.Collections.Generic;

namespace GTA.Native
{
    public enum Hash
    {
        HAS_NAMED_PTFX_ASSET_LOADED,
        IS_PED_IN_ANY_VEHICLE,
        REMOVE_PARTICLE_FX,
        REQUEST_NAMED_PTFX_ASSET,
        SET_PARTICLE_FX_LOOPED_ALPHA,
        SET_PARTICLE_FX_LOOPED_EVOLUTION,
        SET_PARTICLE_FX_NON_LOOPED_ALPHA,
        SET_PARTICLE_FX_NON_LOOPED_COLOUR,
        START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE,
        START_PARTICLE_FX_NON_LOOPED_ON_ENTITY,
        USE_PARTICLE_FX_ASSET
    }

    public class InputArgument
    {
        private InputArgument(object value)
        {
            Value = value;
        }

        internal object Value { get; }

        public static implicit operator InputArgument(int value) { return new InputArgument(value); }
        public static implicit operator InputArgument(float value) { return new InputArgument(value); }
        public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
        public static implicit operator InputArgument(string value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Ped value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Vehicle value) { return new InputArgument(value); }
    }

    public static class Function
    {
        private static readonly HashSet<string> loadedAssets = new HashSet<string>();
        private static int lastHandle;

        // The host's part: the handles of the looped effects alive now, and the one-shot effects so far.
        public static readonly List<int> LiveEffects = new List<int>();
        public static int OneShotEffects { get; set; }

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Call<object>(hash, arguments);
        }

        // Natives not named here change nothing that the host reads.
        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            switch (hash)
            {
                case Hash.REQUEST_NAMED_PTFX_ASSET:
                    loadedAssets.Add((string)arguments[0].Value);
                    break;
                case Hash.HAS_NAMED_PTFX_ASSET_LOADED:
                    // Reports an asset as loaded as soon as it is requested, whereas the game
                    // loads a particle asset over some frames, so there this check can be false
                    // for a while.
                    return (T)(object)loadedAssets.Contains((string)arguments[0].Value);
                case Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE:
                    LiveEffects.Add(++lastHandle);
                    return (T)(object)lastHandle;
                case Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY:
                    OneShotEffects++;
                    break;
                case Hash.REMOVE_PARTICLE_FX:
                    LiveEffects.Remove((int)arguments[0].Value);
                    break;
                case Hash.IS_PED_IN_ANY_VEHICLE:
                    return (T)(object)((Ped)arguments[0].Value).IsInVehicle();
            }
            return default(T);
        }
    }
}
