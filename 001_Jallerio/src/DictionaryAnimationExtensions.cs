/*
 * Lazily maps a list of animation names to indices on the given root, dropping any name for which
 * the root returns a negative index.
 */
using System.Collections.Generic;
using System.Linq;

namespace UArraySpace
{
    public static class DictionaryAnimationExtensions
    {
        /// <summary>
        /// アイテムマスタの dictionary_animations(アニメーション名の並び)を root のアニメーション番号にする。見つからない名前は除く
        /// </summary>
        public static IEnumerable<int> ToAnimationIndices(this List<object> names, Script_SpriteStudio_Root root)
        {
            return names.Select(name => root.IndexGetAnimation(name as string)).Where(index => index >= 0);
        }
    }
}
