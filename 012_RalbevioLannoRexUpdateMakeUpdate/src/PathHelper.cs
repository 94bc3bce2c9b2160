/*
 * Supplies the platform's invalid path and file-name characters with '$' removed, so strings
 * containing '$' are not rejected by these sets. Each set is built once into a static field and
 * handed out as a fresh array.
 */
using System.Collections.Generic;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal static class PathHelper
    {

        private static char[] mInvalidExpansionFileNameChars;
        private static char[] mInvalidExpansionPathChars;

        internal static char[] GetInvalidExpansionPathChars()
        {
            if (mInvalidExpansionPathChars == null)
            {
                List<char> list = new List<char>(Path.GetInvalidPathChars());
                list.Remove('$');
                mInvalidExpansionPathChars = list.ToArray();
            }
            // Returns a clone so a caller that changes the array cannot alter the cache.
            return (char[])mInvalidExpansionPathChars.Clone();
        }

        internal static char[] GetInvalidExpansionFileNameChars(bool allowWildcards)
        {
            if (mInvalidExpansionFileNameChars == null)
            {
                List<char> list = new List<char>(Path.GetInvalidFileNameChars());
                list.Remove('$');
                mInvalidExpansionFileNameChars = list.ToArray();
            }
            // When wildcards are allowed, '*' and '?' are also dropped, from a new list built from
            // the cache; the cache itself keeps them.
            if (allowWildcards)
            {
                List<char> list = new List<char>(mInvalidExpansionFileNameChars);
                list.Remove('*');
                list.Remove('?');
                return list.ToArray();
            }
            return (char[])mInvalidExpansionFileNameChars.Clone();
        }
    }
}
