// TEMPORARY until issue 11 (Select) is merged: the members of SearchManagement.cs and StageSearchApi that WorldClearLogic reads.
using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
    public class StageSearchApi
    {
        public enum SearchContentEnum { Unknown, New, Like, Recommended, Random, Creator, Favorite, ChallengeHistory, Follow, Follower, IdSearch, Official }
    }

    public class SearchManagement : MonoBehaviour
    {
        public static bool fromTitle = false;
    }

    public static class SearchManagementPrefs
    {
        public static StageSearchApi.SearchContentEnum LastSearchContent
        {
            get { return (StageSearchApi.SearchContentEnum)PlayerPrefs.GetInt("last_search_content", 0); }
            private set { PlayerPrefs.SetInt("last_search_content", (int)value); }
        }

        public static void UpdateSearchContent(StageSearchApi.SearchContentEnum searchContent)
        {
            LastSearchContent = searchContent;
        }
    }
}
