/*
 * Describes one quest goal that observers match events against, with string lookups into its extra
 * data.
 */
using System.Collections.Generic;

namespace Core.QuestSystem.Configuration
{
    public class QuestCondition
    {
        public ActionType QuestAction;
        public List<int> ObjectIDs;
        public Dictionary<string, string> AdditionalData;

        /// <summary>
        /// Returns the stored "progress" string, or an empty string when the key is absent;
        /// AdditionalData must not be null or the lookup throws.
        /// </summary>
        public virtual string GetProgress()
        {
            var progress = string.Empty;
            if (AdditionalData.ContainsKey("progress"))
            {
                progress = AdditionalData["progress"];
            }
            return progress;
        }

        /// <summary>
        /// Uses the same lookup pattern, keyed by "SpriteName".
        /// </summary>
        public virtual string GetSpriteName()
        {
            var progress = string.Empty;
            if (AdditionalData.ContainsKey("SpriteName"))
            {
                progress = AdditionalData["SpriteName"];
            }
            return progress;
        }
    }
}
