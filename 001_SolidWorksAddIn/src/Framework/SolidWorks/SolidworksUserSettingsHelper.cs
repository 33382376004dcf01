using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Helper class to handle user preferences from solidworks
    /// </summary>
    internal class SolidworksUserSettingsHelper
    {
        private readonly ISldWorks _sw;

        /// <summary>
        /// Keeps the value from before the first override of each preference. Add throws if the
        /// same preference is set twice on one instance, so use a new helper per operation.
        /// </summary>
        private readonly Dictionary<swUserPreferenceIntegerValue_e, int> _originValues =
            new Dictionary<swUserPreferenceIntegerValue_e, int>();

        public SolidworksUserSettingsHelper(ISldWorks sw)
        {
            _sw = sw;
        }

        /// <summary>
        /// Sets the newValue for the given user preferences and adds it to the OriginValue dictionary.
        /// </summary>
        /// <param name="userPreferenceValue">Value selected from the <see cref="swUserPreferenceIntegerValue_e"/></param>
        /// <param name="newValue">Value to be set</param>
        public void SetValue(swUserPreferenceIntegerValue_e userPreferenceValue, int newValue)
        {
            var originValue = _sw.GetUserPreferenceIntegerValue((int) userPreferenceValue);
            _originValues.Add(userPreferenceValue, originValue);
            _sw.SetUserPreferenceIntegerValue((int) userPreferenceValue, newValue);
        }

        /// <summary>
        /// Reset all user preference values in the OriginValues dictionary.
        /// </summary>
        public void ResetValues()
        {
            // The dictionary is not cleared, so calling ResetValues again reapplies the same
            // original values.
            foreach (var kvp in _originValues)
            {
                _sw.SetUserPreferenceIntegerValue((int) kvp.Key, kvp.Value);
            }
        }
    }
}
