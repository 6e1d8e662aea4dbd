/*
 * Loads, adds, changes and removes LocationAreaLinks rows, each holding a LocationId and an
 * AreaId, through a context passed in from outside. Read filters are expressions and run inside
 * the database query. Updates copy the two link fields onto stored rows and let change tracking
 * write them, and every write saves at once through the shared context.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Reads and writes the links between locations and areas. Works through the context it is given; every create, update or delete saves at once.
    /// </summary>
    public class LocationAreaLinksService : ILocationAreaLinksService
    {
        /// <summary>
        /// Set once by the constructor; all methods read and save through this same instance.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public LocationAreaLinksService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public LocationAreaLinks GetLocationAreaLink(Expression<Func<LocationAreaLinks, bool>> where)
        {
            // Returns the first match or null; with several matches the query sets no order, so
            // which one comes back is not fixed.
            return retailCamControlPanelContext.LocationAreaLinks.Where(where).FirstOrDefault();
        }

        public IEnumerable<LocationAreaLinks> GetAllLocationAreaLinks()
        {
            return retailCamControlPanelContext.LocationAreaLinks;
        }

        public IEnumerable<LocationAreaLinks> GetLocationAreaLinks(Expression<Func<LocationAreaLinks, bool>> where)
        {
            return retailCamControlPanelContext.LocationAreaLinks.Where(where);
        }

        /// <summary>
        /// Gives the Id the database assigned to the new row.
        /// </summary>
        public string CreateLocationAreaLinks(LocationAreaLinks model)
        {
            retailCamControlPanelContext.LocationAreaLinks.Add(model);
            SaveLocationAreaLinks();
            return model.Id.ToString();
        }

        public void CreateLocationAreaLinksList(List<LocationAreaLinks> model)
        {
            // All links are added first and then written in one SaveChanges call.
            retailCamControlPanelContext.LocationAreaLinks.AddRange(model);
            SaveLocationAreaLinks();
        }

        public void UpdateLocationAreaLinks(LocationAreaLinks model)
        {
            // A model whose Id has no stored row changes nothing.
            LocationAreaLinks oldModel = GetLocationAreaLinks(s => model.Id == s.Id).FirstOrDefault();
            if (oldModel != null)
            {
                oldModel.LocationId = model.LocationId;
                oldModel.AreaId = model.AreaId;
            }
            // Saves even when nothing matched; any other pending changes on this context are
            // written too.
            SaveLocationAreaLinks();
        }

        public void UpdateLocationAreaLinksList(List<LocationAreaLinks> model)
        {
            List<long> getModelIds = model.Select(s => s.Id).ToList();
            // Rows whose Id is not in the list are never loaded, and input Ids with no stored row
            // change nothing.
            List<LocationAreaLinks> oldModels = GetLocationAreaLinks(s => getModelIds.Contains(s.Id)).ToList();
            oldModels.ForEach(s =>
            {
                // For a repeated Id the last input wins: inputs with Id 3 and AreaId 7 then 9
                // leave the row at AreaId 9.
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.LocationId = a.LocationId;
                        s.AreaId = a.AreaId;
                    }
                });
            });
            SaveLocationAreaLinks();
        }

        public void DeleteLocationAreaLinks(LocationAreaLinks model)
        {
            // The model's key picks the row to delete; it leaves the database only when the save
            // below runs.
            retailCamControlPanelContext.LocationAreaLinks.Remove(model);
            SaveLocationAreaLinks();
        }

        public void DeleteLocationAreaLinks(List<LocationAreaLinks> model)
        {
            retailCamControlPanelContext.LocationAreaLinks.RemoveRange(model);
            SaveLocationAreaLinks();
        }

        private void SaveLocationAreaLinks()
        {
            retailCamControlPanelContext.SaveChanges();
        }
    }
}
