/*
 * Reads and writes AreaSpaceConfigurations rows through a single context instance that the service
 * holds in a field. Lookups hand a predicate expression to the set and yield either the first
 * match or an unenumerated query. Create, update and delete calls stage a change and immediately
 * call SaveAreaSpaceConfigurations, so each public mutator is one SaveChanges round trip, and the
 * list variants batch all their rows into that one save. Updates work by loading the tracked row,
 * overwriting a fixed set of fields and saving.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    public class AreaSpaceConfigurationsService : IAreaSpaceConfigurationsService
    {
        /// <summary>
        /// Shared by all methods; entities read here are tracked by this instance, which the later
        /// saves rely on.
        /// </summary>
        private readonly RetailCamControlPanelContext ixroLinControlPanelContext = new RetailCamControlPanelContext();

        public AreaSpaceConfigurationsService(RetailCamControlPanelContext ixroLinControlPanelContext)
        {
            this.ixroLinControlPanelContext = new RetailCamControlPanelContext();
        }

        /// <summary>
        /// Yields null when no row satisfies the predicate.
        /// </summary>
        public AreaSpaceConfigurations GetAreaSpaceConfiguration(Expression<Func<AreaSpaceConfigurations, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceConfigurations.Where(where).FirstOrDefault();
        }

        public AreaSpaceConfigurations GetAreaSpaceConfigurationById(Guid id)
        {
            return ixroLinControlPanelContext.AreaSpaceConfigurations.Where(s => s.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Returned as IEnumerable, so any LINQ the caller adds runs in memory after the query, not
        /// in the database.
        /// </summary>
        public IEnumerable<AreaSpaceConfigurations> GetAllAreaSpaceConfigurations()
        {
            return ixroLinControlPanelContext.AreaSpaceConfigurations;
        }

        public IEnumerable<AreaSpaceConfigurations> GetAreaSpaceConfigurations(Expression<Func<AreaSpaceConfigurations, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceConfigurations.Where(where);
        }

        /// <summary>
        /// Always returns an empty string once the save completes; errors reach the caller only as
        /// exceptions.
        /// </summary>
        public string CreateAreaSpaceConfigurations(AreaSpaceConfigurations model)
        {
            ixroLinControlPanelContext.AreaSpaceConfigurations.Add(model);
            SaveAreaSpaceConfigurations();
            return "";
        }

        /// <summary>
        /// AddRange stages every item, and a single save then writes them together.
        /// </summary>
        public void CreateAreaSpaceConfigurationsList(List<AreaSpaceConfigurations> model)
        {
            ixroLinControlPanelContext.AreaSpaceConfigurations.AddRange(model);
            SaveAreaSpaceConfigurations();
        }

        public void UpdateAreaSpaceConfigurations(AreaSpaceConfigurations model)
        {
            // Six fields are copied: AreaId, CompanyId, Capacity, BookingTimeGranularity,
            // SpaceDescription and IncludeInWorkspaceAutomationApp; Id and any other column stay
            // as stored.
            var getModel = GetAreaSpaceConfiguration(s => model.Id == s.Id);

            getModel.AreaId = model.AreaId;
            getModel.CompanyId = model.CompanyId;
            getModel.Capacity = model.Capacity;
            getModel.BookingTimeGranularity = model.BookingTimeGranularity;
            getModel.SpaceDescription = model.SpaceDescription;
            getModel.IncludeInWorkspaceAutomationApp = model.IncludeInWorkspaceAutomationApp;
            SaveAreaSpaceConfigurations();
        }

        public void UpdateAreaSpaceConfigurationsList(List<AreaSpaceConfigurations> model)
        {
            // The Ids are gathered into a list so the query can filter by membership in one round
            // trip.
            List<Guid> getModelIds = model.Select(s => s.Id).ToList();
            var getModel = GetAreaSpaceConfigurations(s => getModelIds.Contains(s.Id)).ToList();

            // For each loaded row, every entry of model is checked; Ids with no stored row change
            // nothing, and with duplicate Ids the later entry overwrites the earlier, e.g.
            // Capacity 4 then 8 for one Id leaves 8.
            getModel.ForEach(s =>
            {
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.AreaId = a.AreaId;
                        s.CompanyId = a.CompanyId;
                        s.Capacity = a.Capacity;
                        s.BookingTimeGranularity = a.BookingTimeGranularity;
                        s.SpaceDescription = a.SpaceDescription;
                        s.IncludeInWorkspaceAutomationApp = a.IncludeInWorkspaceAutomationApp;
                    }
                });
            });

            SaveAreaSpaceConfigurations();
        }


        public void DeleteAreaSpaceConfigurations(AreaSpaceConfigurations model)
        {
            ixroLinControlPanelContext.AreaSpaceConfigurations.Remove(model);
            SaveAreaSpaceConfigurations();
        }

        /// <summary>
        /// Overload of the single-row delete: RemoveRange marks all given instances, and one save
        /// writes them.
        /// </summary>
        public void DeleteAreaSpaceConfigurations(List<AreaSpaceConfigurations> model)
        {
            ixroLinControlPanelContext.AreaSpaceConfigurations.RemoveRange(model);
            SaveAreaSpaceConfigurations();
        }

        /// <summary>
        /// Writes every pending change on the shared context, including ones made outside this
        /// service's methods.
        /// </summary>
        public void SaveAreaSpaceConfigurations()
        {
            ixroLinControlPanelContext.SaveChanges();
        }


    }
}
