/*
 * Turns a CSOathType into display text: GetSymbol gives an uppercase label and GetName a lowercase
 * one, with matching cases in both switches.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    public static class CSOathUtility
    {
        public static string GetSymbol(CSOathType type)
        {
            switch (type)
            {
                case CSOathType.Water:
                    return "WATER";
                case CSOathType.Sun:
                    return "SUN";
                case CSOathType.Leaf:
                    return "LEAF";
                case CSOathType.Stone:
                    return "STONE";
                case CSOathType.Carrot:
                    return "CARROT";
                // Any value without its own case, including undefined casts, maps to FAITH;
                // GetName uses the same fallback.
                default:
                    return "FAITH";
            }
        }

        public static string GetName(CSOathType type)
        {
            switch (type)
            {
                case CSOathType.Water:
                    return "water";
                case CSOathType.Sun:
                    return "sun";
                case CSOathType.Leaf:
                    return "leaf";
                case CSOathType.Stone:
                    return "stone";
                case CSOathType.Carrot:
                    return "carrot";
                // Keep these cases in step with GetSymbol so each type's name matches its symbol.
                default:
                    return "faith";
            }
        }
    }
}
