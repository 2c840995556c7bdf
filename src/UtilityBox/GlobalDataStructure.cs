/*
 * Groups platform checks based on Application.platform, plus a serializable min/max pair with a
 * float specialization.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UtilityBox
{
    public static class GlobalDataStructure         
    {
        public static class Platform
        {
            /// <summary>
            /// True only for the Windows and macOS editors; any other editor platform returns
            /// false.
            /// </summary>
            public static bool Editor {get {return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;}}

            public static bool Android {get {return Application.platform == RuntimePlatform.Android;}}

            public static bool IPhone {get {return Application.platform == RuntimePlatform.IPhonePlayer;}}

            public static bool IPhoneOrAndroid {get {return IPhone || Android;}}
            
            /// <summary>
            /// True for the standalone Windows or macOS players only, not for the editors.
            /// </summary>
            public static bool WindowsnOrMac {get {return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer;}}
        }
    }

    [Serializable]
    public class Limit : GenericLimit<float>
    {
        public Limit(float minVal, float maxVal) : base (minVal, maxVal)
        {
        }
    }

    /// <summary>
    /// Stores min and max exactly as given; nothing checks that min is not greater than max.
    /// </summary>
    [Serializable]
    public class GenericLimit<T> where T : struct
    {
        public T min, max;


        public GenericLimit(T minVal, T maxVal)
        {
            min = minVal;
            max = maxVal;
        }
    }
}
