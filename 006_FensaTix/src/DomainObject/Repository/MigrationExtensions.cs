using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace DomainObject.Repository
{
    /// <summary>
    /// The migrations of a context.
    /// </summary>
    public static class MigrationExtensions
    {
        /// <summary>
        /// The ids of the migrations that the program holds for the context type, oldest first, read by a context
        /// of that type made with the given settings.
        /// </summary>
        public static List<string> GetMigrationList<TContext>(this Type contextType, DbContextOptions settings) where TContext : DbContext
        {
            using (var context = (TContext)Activator.CreateInstance(contextType, settings))
            {
                return context.Database.GetMigrations().ToList();
            }
        }
    }
}
