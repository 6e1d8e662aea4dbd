using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataManagerAPI.Databases.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Xunit;

namespace DataManagerAPI.Tests
{
    /// <summary>
    /// Checks RetailCamControlPanelContext against the schema in RetailCamControlPanel.sql: every DbSet is
    /// read, and a row of every keyed table is written and read back inside a transaction that is rolled back.
    /// </summary>
    public class RetailCamControlPanelSchemaTests
    {
        private static readonly MethodInfo ReadOneMethod = typeof(RetailCamControlPanelSchemaTests).GetMethod(nameof(ReadOne), BindingFlags.NonPublic | BindingFlags.Static);

        public RetailCamControlPanelSchemaTests()
        {
            SampleConfig.Use();
        }

        public static IEnumerable<object[]> DbSets() =>
            typeof(RetailCamControlPanelContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => new object[] { p.Name });

        [Theory]
        [MemberData(nameof(DbSets))]
        public void EveryDbSetReadsFromTheSchema(string dbSet)
        {
            using var db = new RetailCamControlPanelContext();
            Type entity = typeof(RetailCamControlPanelContext).GetProperty(dbSet).PropertyType.GetGenericArguments()[0];
            IList rows = (IList)ReadOneMethod.MakeGenericMethod(entity).Invoke(null, new object[] { db });
            Assert.True(rows.Count <= 1);
        }

        [Theory]
        [MemberData(nameof(DbSets))]
        public void EveryKeyedTableTakesARowAndGivesItBack(string dbSet)
        {
            using var db = new RetailCamControlPanelContext();
            Type type = typeof(RetailCamControlPanelContext).GetProperty(dbSet).PropertyType.GetGenericArguments()[0];
            IEntityType entityType = db.Model.FindEntityType(type);
            List<IProperty> given = entityType.GetProperties().Where(p => p.ValueGenerated == ValueGenerated.Never).ToList();
            // Views and keyless sets are read only; a table of nothing but its identity key has no column to
            // check (and MySql.EntityFrameworkCore writes such an insert as "DEFAULT VALUES", which MariaDB refuses).
            if (entityType.FindPrimaryKey() == null || entityType.GetViewName() != null || given.Count == 0)
            {
                return;
            }
            using var transaction = db.Database.BeginTransaction();
            object row = Activator.CreateInstance(type);
            foreach (IProperty property in given)
            {
                property.PropertyInfo.SetValue(row, SampleValue(Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType));
            }
            db.Add(row);
            db.SaveChanges();

            // The row is read back by its key: the shared database may hold other rows (the sample SystemSettings).
            object[] key = entityType.FindPrimaryKey().Properties.Select(p => p.PropertyInfo.GetValue(row)).ToArray();
            db.ChangeTracker.Clear();
            object back = db.Find(type, key);
            Assert.NotNull(back);
            foreach (IProperty property in given)
            {
                Assert.Equal(property.PropertyInfo.GetValue(row), property.PropertyInfo.GetValue(back));
            }
            transaction.Rollback();
        }

        private static List<T> ReadOne<T>(RetailCamControlPanelContext db) where T : class =>
            db.Set<T>().AsNoTracking().Take(1).ToList();

        private static object SampleValue(Type type) =>
            type == typeof(string) ? "sample-" + Guid.NewGuid().ToString("N").Substring(0, 8)
            : type == typeof(long) ? 7L
            : type == typeof(int) ? 7
            : type == typeof(bool) ? true
            : type == typeof(double) ? 1.5
            : type == typeof(decimal) ? 1.5m
            : type == typeof(DateTime) ? new DateTime(2026, 1, 2, 3, 4, 5)
            : type == typeof(Guid) ? Guid.NewGuid()
            : throw new NotSupportedException(type.Name);
    }
}
