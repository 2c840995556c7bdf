/*
 * Collects small extension helpers for Unity code: float rounding and range tests, string length
 * and emptiness checks, a bool toggle, and setters for particle emission, button colours and click
 * handlers, material tint and component enabling. Several helpers copy a Unity struct, change it
 * and write it back, because the struct returned by a property is a copy. Problems are mostly
 * reported through Debug.LogError instead of exceptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace UtilityBox
{
    public static class MiscExtensions
    {
        public static string ClampDecimalToStr(this float value, int decimalPlace)
        {
            // The "n" format rounds to the given places and adds group separators from the current
            // culture, so 1234.567f with 2 gives "1,234.57" in an English culture.
            return value.ToString($"n{decimalPlace}");
        }

        public static float ClampDecimal(this float value, int decimalPlace)
        {
            // The float is widened to double, and Math.Round by default rounds a midpoint to the
            // even digit.
            return (float)Math.Round(value, decimalPlace);
        }

        public static bool IsInRang(this float value, float lowerLimit, float upperLimit)
        {
            // The range is half-open: IsInRang(5f, 0f, 5f) is false, while IsInRang(0f, 0f, 5f) is
            // true.
            return (value >= lowerLimit && value < upperLimit);
        }

        public static bool IsInRang(this int value, int lowerLimit, int upperLimit)
        {
            return (value >= lowerLimit && value < upperLimit);
        }

        public static string Truncate(this string value, int maxLength)
        {
            if(string.IsNullOrEmpty(value)) return value;
            // Null and empty inputs come back unchanged; a negative maxLength on a non-empty
            // string makes Substring throw ArgumentOutOfRangeException.
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary> Limit the string. Trim the end of the string until it character count matched the maxLength.</summary>
        public static string TrimString(this string value, int maxLength)
        {
            return value.Truncate(maxLength);
        }

        public static bool IsValidString(this string inputStr, bool debugLog = false)
        {
            return !inputStr.IsNullOrEmpty(debugLog);
        }

        public static bool IsValidString(this string inputStr, bool allowWhitespace, bool debugLog = false)
        {
            // With allowWhitespace false, a string of only spaces such as "  " trims to length 0
            // and fails.
            return inputStr.IsValidString(debugLog) && (allowWhitespace || inputStr.Trim().Length > 0);
        }

        public static bool IsNullOrEmpty(this string inputStr, bool debugLog = false)
        {
            // Extension methods are static, so this runs on a null reference instead of throwing.
            if(inputStr == null)
            {
                if(debugLog)
                    Debug.LogError("The string is null.");
                
                return true;
            }
            
            if(inputStr.Length == 0)
            {
                if(debugLog)
                    Debug.LogError("The string is empty.");
                
                return true;
            }

            return false;
        }

        public static string AddBackslash(this string filePath)
        {
            return FileIOUtil.AddBackslash(filePath);
        }

        /// <summary> Toggle a bool value. </summary>
        public static bool Toggle(this ref bool value)
        {
            // The ref parameter flips the caller's variable in place, and the assignment yields
            // the new value: true becomes false and false is returned.
            return value = !value;
        }

        public static void SetEnableEmission(this ParticleSystem particleSystem, bool enabled)
        {
            // EmissionModule is a struct that Unity treats as a handle into the particle system,
            // so setting enabled on this local copy changes the live system.
            ParticleSystem.EmissionModule emission = particleSystem.emission;
            emission.enabled = enabled;
        }

        public static void SetEnableAllParticles(this Transform particleSystemObj, bool enable)
        {
            ParticleSystem[] particleSystems = particleSystemObj.GetComponentsInChildren<ParticleSystem>();
            
            if(particleSystems == null)
                Debug.LogError("ParticleSystem is null");
            else
            {
                // GetComponentsInChildren includes the object itself and by default only active
                // children, so inactive particle systems are left alone.
                foreach(ParticleSystem particle in particleSystems)
                    particle.SetEnableEmission(enable);
            }
        }

        /// <summary> Set the button normal color. </summary>
        public static void SetNormalColor(this Button button, Color color)
        {
            // ColorBlock is a struct, so the copy must be written back to button.colors, or the
            // change is lost.
            ColorBlock buttonColor = button.colors;
            buttonColor.normalColor = color;
            button.colors = buttonColor;
        }

        public static void AddOnClickAction(this Button button, UnityEngine.Events.UnityAction<Button> onClickAction)
        {
            // The closure captures the button so the handler gets the clicked button; the wrapper
            // is not returned, so only RemoveAllListeners can take it off again.
            UnityAction onClickCallback = delegate
            {
                onClickAction.Invoke(button);
            };
            button.onClick.AddListener(onClickCallback);
        }

        public static void AddOnClickAction(this Button[] buttons, UnityEngine.Events.UnityAction<Button> onClickAction)
        {
            for(int i = 0; i < buttons.Length; i++)
                buttons[i].AddOnClickAction(onClickAction);
        }

        /// <summary> Convert C# Action to UnityAction.</summary>
        public static UnityAction ToUnityAction(this Action action)
        {
            return action.Invoke;
        }
        
        public static void SetTintColor(this Material material, Color color)
        {
            // If the material's shader lacks this property, the colour is not set and an error is
            // logged.
            const string shaderTintName = "_TintColor";

            bool hasTintColor = material.HasProperty(shaderTintName);

            if(hasTintColor)
                material.SetColor(shaderTintName, color);
            else
                Debug.LogError("Material shader property not found: " + shaderTintName);
        }
        
        /// <summary>Set behaviours enable/disable.</summary>
        public static void SetEnable(this IEnumerable<MonoBehaviour> behaviours, bool enable = true, Action<MonoBehaviour> onAction = null)
        {
            foreach(var behaviour in behaviours)
            {
                // Unity's overloaded == also treats destroyed components as null, so those are
                // skipped with an error too.
                if(behaviour == null)
                {
                    Debug.LogError("curObject is null");
                    continue;
                }
                
                behaviour.enabled = enable;
                // The callback runs after each behaviour's enabled state has been set.
                onAction?.Invoke(behaviour);
            }
        }
    }
}
