// Stand-in for Z.EntityFramework.Extensions (a commercial library that is not served here): LicenseManager and the
// bulk calls that the code makes. The licence check stays in force: no licence that this stand-in could validate
// exists, so the placeholder that Startup adds never validates and every bulk call refuses with a licence error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Z.EntityFramework.Extensions;

namespace Z.EntityFramework.Extensions
{
    public static class LicenseManager
    {
        private static readonly Dictionary<string, string> Licenses = new Dictionary<string, string>();

        public static void AddLicense(string licenseName, string licenseKey)
        {
            Licenses[licenseName] = licenseKey;
        }

        /// <summary>
        /// Throws, as the library does for a licence it cannot validate.
        /// </summary>
        public static void VerifyLicense()
        {
            string names = Licenses.Count == 0 ? "none" : string.Join(", ", Licenses.Keys);
            throw new InvalidOperationException("Z.EntityFramework.Extensions: the licence is not valid (licences added: " + names + ").");
        }
    }
}

// The bulk calls are extension methods of the global namespace, so that callers need no using for them.
public static class BulkDbContextExtensions
{
    public static int BulkSaveChanges(this DbContext context)
    {
        LicenseManager.VerifyLicense();
        return 0;
    }

    public static void BulkInsert<T>(this DbContext context, IEnumerable<T> entities) where T : class
    {
        LicenseManager.VerifyLicense();
    }

    public static void BulkUpdate<T>(this DbContext context, IEnumerable<T> entities) where T : class
    {
        LicenseManager.VerifyLicense();
    }

    public static void BulkDelete<T>(this DbContext context, IEnumerable<T> entities) where T : class
    {
        LicenseManager.VerifyLicense();
    }

    public static void BulkInsert<T>(this DbSet<T> set, IEnumerable<T> entities) where T : class
    {
        LicenseManager.VerifyLicense();
    }

    public static void BulkDelete<T>(this DbSet<T> set, IEnumerable<T> entities) where T : class
    {
        LicenseManager.VerifyLicense();
    }

    /// <summary>
    /// Deletes the rows of the query in the database (a batch call of the library).
    /// </summary>
    public static int Delete<T>(this IQueryable<T> query) where T : class
    {
        LicenseManager.VerifyLicense();
        return 0;
    }

    /// <summary>
    /// Sets the rows of the query to the values the expression gives (a batch call of the library).
    /// </summary>
    public static int Update<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class
    {
        LicenseManager.VerifyLicense();
        return 0;
    }
}
