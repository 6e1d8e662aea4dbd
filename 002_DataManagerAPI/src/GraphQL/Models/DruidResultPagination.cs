/*
 * Plain data holders: paging settings, a comparison operator paired with a numeric value, and a
 * book record.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;

namespace DataManagerAPI.GraphQL.Models
{
    public class DruidResultPagination
    {
        /// <summary>
        /// Defaults of limit 0 and page 1 mean the first page with no fixed page size.
        /// </summary>
        public Int64? limit { get; set; } = 0;
        public Int64? page { get; set; } = 1;
    }

    public class GraphQLDouble
    {
        public string operatorSymbol { get; set; }
        public double value { get; set; }
    }

    public class Book
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int? Pages { get; set; }
        public int? Chapters { get; set; }
    }
}
