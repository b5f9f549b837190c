using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// The ad unit ids of the platform the game is built for, looked up by unit.
    /// </summary>
    public class AdUnitIDStore<T>
    {
        private readonly Dictionary<T, string> _ids;

        public AdUnitIDStore(Dictionary<AdPlatformType, Dictionary<T, string>> adUnitIds)
        {
#if UNITY_IOS
            AdPlatformType platform = AdPlatformType.iOS;
#else
            AdPlatformType platform = AdPlatformType.Android;
#endif
            if (!adUnitIds.TryGetValue(platform, out _ids))
            {
                _ids = new Dictionary<T, string>();
            }
        }

        /// <summary>
        /// The unit's id, or an empty string when it has none.
        /// </summary>
        public string this[T unit]
        {
            get
            {
                string id;
                return _ids.TryGetValue(unit, out id) ? id : string.Empty;
            }
        }

        /// <summary>
        /// The unit with the given id, or the default unit when no unit has it.
        /// </summary>
        public T IDToEnum(string id)
        {
            foreach (KeyValuePair<T, string> pair in _ids)
            {
                if (pair.Value == id)
                {
                    return pair.Key;
                }
            }
            return default(T);
        }
    }
}
