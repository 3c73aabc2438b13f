using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Fisher-Yates shuffle in place. Only the given generator is drawn from, so a seeded
        /// generator gives the same order on every client.
        /// </summary>
        public static void Shuffle<T>(System.Random random, IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        public static float[] SerializeVector3(Vector3 vector)
        {
            return new[] { vector.x, vector.y, vector.z };
        }

        /// <summary>
        /// Missing or short arrays read as zero components.
        /// </summary>
        public static Vector3 DeSerializeVector3(float[] values)
        {
            if (values == null)
                return Vector3.zero;

            return new Vector3(
                values.Length > 0 ? values[0] : 0f,
                values.Length > 1 ? values[1] : 0f,
                values.Length > 2 ? values[2] : 0f);
        }

        /// <summary>
        /// MD5 of the UTF-8 text; the same text gives the same bytes on every machine.
        /// </summary>
        public static byte[] ComputeHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            }
        }

        /// <summary>
        /// Lower-case hex, two characters per byte.
        /// </summary>
        public static string GetHashString(byte[] hash)
        {
            var builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }

        /// <summary>
        /// The element whose key is nearest to value; the first one wins a tie. An empty sequence
        /// gives default(T).
        /// </summary>
        public static T ClosestTo<T>(this IEnumerable<T> source, Func<T, float> key, float value)
        {
            T best = default(T);
            float bestDistance = float.MaxValue;
            foreach (T item in source)
            {
                float distance = Math.Abs(key(item) - value);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = item;
                }
            }
            return best;
        }
    }
}
