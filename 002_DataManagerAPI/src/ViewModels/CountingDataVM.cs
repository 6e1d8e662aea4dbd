/*
 * Defines shared shapes for counting data: a database-kind enum, a row contract carrying company
 * and branch identity, and a query payload contract with a date range, metrics and splits.
 */
using DataManagerAPI.EnumItem;
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// Values start at 1, so a default zero matches neither member.
    /// </summary>
    public enum DatabaseTypeEnum
    {
        MSSQL = 1,
        MySQL = 2,
    }
    public interface IDatabaseView
    {
        DateTime ValueDateTime { get; set; }
        string CompanyId { get; set; }
        string CompanyName { get; set; }
        string CompanyCode { get; set; }
        string BranchId { get; set; }
        string BranchName { get; set; }
        string BranchCode { get; set; }
        int FC01 { get; set; }
        int FC02 { get; set; }
        double FC03 { get; set; }
        int FC04 { get; set; }
    }

    public interface ICountingDataPayloadVM
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        List<string> Metrics { get; set; }
        List<object> Splits { get; set; }
        object FilterObject { get; set; }
    }
}
