using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Repository contract for server identity. Besides the usual CRUD members, it reports this
    /// server's own record and GUID, and its staging and central roles. Code that tags sync data
    /// with a server depends on GetServerGUID.
    /// </summary>
    public interface IServerIdentificationsService 
    {
        /// <summary>
        /// Get the object of ServerIdentifications
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        ServerIdentifications GetServerIdentification(Expression<Func<ServerIdentifications, bool>> where);

        /// <summary>
        /// Get all objects of ServerIdentifications
        /// </summary>
        /// <returns></returns>
        IEnumerable<ServerIdentifications> GetAllServerIdentifications();

        /// <summary>
        /// Get list of ServerIdentifications based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<ServerIdentifications> GetServerIdentifications(Expression<Func<ServerIdentifications, bool>> where);

        /// <summary>
        /// Create ServerIdentifications
        /// </summary>
        /// <param name="model"></param>
        string CreateServerIdentifications(ServerIdentifications model);

        /// <summary>
        /// Create list of ServerIdentifications
        /// </summary>
        /// <param name="model"></param>
        void CreateServerIdentificationsList(List<ServerIdentifications> model);

        /// <summary>
        /// Delete ServerIdentifications
        /// </summary>
        /// <param name="model"></param>
        void DeleteServerIdentifications(ServerIdentifications model);

        /// <summary>
        /// Delete list of ServerIdentifications
        /// </summary>
        /// <param name="model"></param>
        void DeleteServerIdentifications(List<ServerIdentifications> model);

        /// <summary>
        /// The utility details of this server
        /// </summary>
        /// <returns></returns>
        ServerIdentifications ThisServer();

        /// <summary>
        /// Return the GUID of current server
        /// </summary>
        /// <returns></returns>
        string GetServerGUID();

        /// <summary>
        /// Is staging server
        /// </summary>
        /// <param name="serverGuid"></param>
        /// <returns></returns>
        bool IsStagingServer(string serverGuid);

        /// <summary>
        /// Is the server assigned as Central Server
        /// </summary>
        /// <returns></returns>
        bool IsCentralServer();
    }
}
