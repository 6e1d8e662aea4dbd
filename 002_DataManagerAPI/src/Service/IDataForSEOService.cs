/*
 * Declares an async insert that takes a table name and a payload string and returns a Task<bool>
 * for the caller to await.
 */
using DataManagerAPI.Helpers;
using Microsoft.AspNetCore.Http;
using FensaTix.Utility.ViewModel;
using System.Threading.Tasks;
using FensaTix.Database;
using Microsoft.EntityFrameworkCore;

namespace DataManagerAPI.Service
{
    public interface IDataForSEOService
    {
        Task<bool> CreateData(string table_name, string payload);
    }
}
