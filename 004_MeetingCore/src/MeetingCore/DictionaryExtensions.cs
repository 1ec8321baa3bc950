using System.Collections.Generic;

namespace MeetingCore
{
    /// <summary>
    /// Dictionary.GetValueOrDefault, which .NET Framework 4.8 lacks.
    /// </summary>
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// A missing key gives default(TValue), null or zero, never an exception.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.TryGetValue(key, out var value) ? value : default;
    }
}
