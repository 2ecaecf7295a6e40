namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Group a list of filters with some userIDs
    /// </summary>
    public sealed class AppRequestsFilterGroup : Dictionary<string, object>
    {
        /// <summary>
        /// Stored under the keys "name" and "user_ids". Null arguments are stored unchanged.
        /// </summary>
        public AppRequestsFilterGroup(
            string name,
            List<string> user_ids
        ) : base()
        {
            this["name"] = name;
            this["user_ids"] = user_ids;
        }
    }
}
