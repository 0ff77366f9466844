/*
 * Fetches world lists for stage select: server requests share one helper that sends the path and
 * parameters and pulls the "games" list out of the response, while official worlds come from a
 * JSON resource embedded in the assembly. StagesAsync chooses the history or search endpoint by
 * search kind, and SearchById reuses the search endpoint with a game_id parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UniRx;

namespace Jallerio.Remake.StageSelect
{
    /// <summary>
    /// ワールド検索。ユーザーのワールドはサーバーの /games/search(履歴は /games/history)から、
    /// 公式ワールドはゲームに同梱のデータ(OfficialStages.json)から取る
    /// </summary>
    public class StageSearchApi
    {
        /// <summary>
        /// 検索の種類。PlayerPrefsに数で保存され、保存のない時の0はUnknown
        /// </summary>
        public enum SearchContentEnum
        {
            /// <summary>
            /// Value 0; StagesAsync sends it as new.
            /// </summary>
            Unknown,
            Official,
            New,
            Like,
            Recommended,
            IdSearch,
            Random,
            Creator,
            Favorite,
            ChallengeHistory,
            Follow,
            Follower
        }

        /// <summary>
        /// 種類ごとのワールド一覧("games")。チャレンジ履歴は自分があそんだワールド、ほかは種類を search_type で送る
        /// (Unknownはnewと同じ新着順)
        /// </summary>
        public IObservable<List<object>> StagesAsync(SearchContentEnum content)
        {
            if (content == SearchContentEnum.ChallengeHistory)
            {
                // History sends no parameters of its own.
                return Games("/games/history", new Dictionary<string, string>());
            }
            // Example: Unknown becomes New and is sent as "new"; Recommended is sent as
            // "recommended" and IdSearch as "idsearch".
            var name = content == SearchContentEnum.Unknown ? SearchContentEnum.New : content;
            return Games("/games/search", new Dictionary<string, string> { { "search_type", name.ToString().ToLowerInvariant() } });
        }

        /// <summary>
        /// ワールドIDで検索(なければ空の一覧)
        /// </summary>
        public IObservable<List<object>> SearchById(string worldId)
        {
            return Games("/games/search", new Dictionary<string, string> { { "game_id", worldId } });
        }

        private static IObservable<List<object>> Games(string path, Dictionary<string, string> param)
        {
            // If the response's "games" entry is not a list, the cast throws inside Select and the
            // subscriber gets an error instead of a value.
            return ObservableApis.RequestWithAccessToken(path, param, SingletonMonoBehaviour<GameMaster>.Instance)
                .Select(root => (List<object>)root["games"]);
        }

        /// <summary>
        /// 公式ワールド(game_idごと)。各ワールドの"games"はWorldDataのJSON文字列にする(/games/detailと同じ形)
        /// </summary>
        public static Dictionary<string, object> OfficialStages()
        {
            // The resource is looked up by this exact name in the assembly that defines this
            // class; the stream is disposed when the block ends.
            using (var stream = typeof(StageSearchApi).Assembly.GetManifestResourceStream("OfficialStages.json"))
            {
                // The resource must be a top-level JSON array of world objects.
                var worlds = (List<object>)Json.Deserialize(new StreamReader(stream).ReadToEnd());
                // Keys are game_id strings, so duplicate ids make ToDictionary throw; each field
                // is copied as is except "games", which is serialized back into a JSON string.
                return worlds.Cast<Dictionary<string, object>>().ToDictionary(
                    world => (string)world["game_id"],
                    world => (object)world.ToDictionary(x => x.Key, x => x.Key == "games" ? Json.Serialize(x.Value) : x.Value));
            }
        }
    }
}
