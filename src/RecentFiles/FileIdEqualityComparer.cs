/*
 * Compares file ids by account and key only, so two ids for the same file in the same account
 * match in sets and dictionaries.
 */
using System.Collections.Generic;
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.RecentFiles
{
    internal class FileIdEqualityComparer : IEqualityComparer<FileId>
    {
        public bool Equals(FileId x, FileId y)
        {
            // Any null argument, even both null, gives false.
            return x is not null && y is not null && x.Account == y.Account && x.Key == y.Key;
        }

        public int GetHashCode(FileId obj)
        {
            int result = 17;
            result = (result * 23) + obj.Account.GetHashCode();
            result = (result * 23) + obj.Key.GetHashCode();
            return result;
        }
    }
}
