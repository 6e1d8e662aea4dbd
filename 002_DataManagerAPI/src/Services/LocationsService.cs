/*
 * Loads, adds, changes and removes Locations rows through a context passed in from outside, with
 * expression filters that run in the database query. Updates copy CompanyId, Name and IsDeleted
 * onto loaded rows, and change tracking writes them on save. Every write saves at once, including
 * any other pending changes in the same context.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Reads and writes Locations. Works through the context it is given; every create, update or delete saves at once.
    /// </summary>
    public class LocationsService : ILocationsService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public LocationsService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public Locations GetLocation(Expression<Func<Locations, bool>> where)
        {
            return retailCamControlPanelContext.Locations.Where(where).FirstOrDefault();
        }

        public IEnumerable<Locations> GetAllLocations()
        {
            // Returns the set itself; rows load only when the caller enumerates it, and each
            // enumeration queries again.
            return retailCamControlPanelContext.Locations;
        }

        public IEnumerable<Locations> GetLocations(Expression<Func<Locations, bool>> where)
        {
            return retailCamControlPanelContext.Locations.Where(where);
        }

        /// <summary>
        /// Gives the Id the database assigned to the new row.
        /// </summary>
        public string CreateLocations(Locations model)
        {
            retailCamControlPanelContext.Locations.Add(model);
            SaveLocations();
            // Read after the save, since the database fills in the Id only then.
            return model.Id.ToString();
        }

        public void CreateLocationsList(List<Locations> model)
        {
            retailCamControlPanelContext.Locations.AddRange(model);
            SaveLocations();
        }

        public void UpdateLocations(Locations model)
        {
            // A model whose Id has no stored row changes nothing.
            Locations oldModel = GetLocations(s => model.Id == s.Id).FirstOrDefault();
            if (oldModel != null)
            {
                oldModel.CompanyId = model.CompanyId;
                oldModel.Name = model.Name;
                // IsDeleted is just a copied field here; only DeleteLocations removes the row.
                oldModel.IsDeleted = model.IsDeleted;
            }
            SaveLocations();
        }

        public void UpdateLocationsList(List<Locations> model)
        {
            List<long> getModelIds = model.Select(s => s.Id).ToList();
            // One query loads every stored row whose Id is in the list; an empty list loads none
            // but still saves.
            List<Locations> oldModels = GetLocations(s => getModelIds.Contains(s.Id)).ToList();
            oldModels.ForEach(s =>
            {
                // Each stored row is compared with every input, so with repeated Ids the last one
                // in the list wins.
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.CompanyId = a.CompanyId;
                        s.Name = a.Name;
                        s.IsDeleted = a.IsDeleted;
                    }
                });
            });
            SaveLocations();
        }

        public void DeleteLocations(Locations model)
        {
            retailCamControlPanelContext.Locations.Remove(model);
            SaveLocations();
        }

        public void DeleteLocations(List<Locations> model)
        {
            // Marks every listed row for deletion, then writes them all in one SaveChanges call.
            retailCamControlPanelContext.Locations.RemoveRange(model);
            SaveLocations();
        }

        private void SaveLocations()
        {
            retailCamControlPanelContext.SaveChanges();
        }
    }
}
