// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (engine's Java bridge): answers the device's static fields the game reads (Build.VERSION.SDK_INT); other reads print and give defaults.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The emulated device: Android 7.1 (API level 25).
        /// </summary>
        private static readonly Dictionary<string, object> staticFields = new Dictionary<string, object>
        {
            { "android.os.Build$VERSION.SDK_INT", 25 },
            { "android.os.Build$VERSION.RELEASE", "7.1.2" }
        };

        public AndroidJavaClass(string className) : base(className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value;
            if (staticFields.TryGetValue(className + "." + fieldName, out value) && value is FieldType)
                return (FieldType)value;
            Console.WriteLine("[Android] GetStatic " + className + "." + fieldName + ": unknown field, default value");
            return default(FieldType);
        }
    }
}
