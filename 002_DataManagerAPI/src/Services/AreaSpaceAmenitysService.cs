/*
 * Gives callers read and write access to the AreaSpaceAmenities set through one context instance
 * kept in a field for the life of the service. Reads pass predicate expressions to the set and
 * return either a single row or a deferred sequence. Each create, update and delete stages its
 * change and then calls SaveAreaSpaceAmenities, so every call ends in its own SaveChanges. Rows
 * returned by the getters stay tracked by that same context, which is what lets the update methods
 * copy values onto them and save.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    public class AreaSpaceAmenitysService : IAreaSpaceAmenitiesService
    {
        /// <summary>
        /// Every method uses this one instance; change tracking between a read and a later save
        /// only works because they share it.
        /// </summary>
        private readonly RetailCamControlPanelContext ixroLinControlPanelContext = new RetailCamControlPanelContext();

        public AreaSpaceAmenitysService(RetailCamControlPanelContext ixroLinControlPanelContext)
        {
            this.ixroLinControlPanelContext = new RetailCamControlPanelContext();
        }

        /// <summary>
        /// Returns the first matching row, or null when none matches; the predicate stays an
        /// expression tree so the context's query provider evaluates it.
        /// </summary>
        public AreaSpaceAmenities GetAreaSpaceAmenity(Expression<Func<AreaSpaceAmenities, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceAmenities.Where(where).FirstOrDefault();
        }

        public AreaSpaceAmenities GetAreaSpaceAmenitiesById(Guid id)
        {
            return ixroLinControlPanelContext.AreaSpaceAmenities.Where(s => s.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// The set is returned unenumerated, so each enumeration by the caller runs a fresh query.
        /// </summary>
        public IEnumerable<AreaSpaceAmenities> GetAllAreaSpaceAmenities()
        {
            return ixroLinControlPanelContext.AreaSpaceAmenities;
        }

        public IEnumerable<AreaSpaceAmenities> GetAreaSpaceAmenities(Expression<Func<AreaSpaceAmenities, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceAmenities.Where(where);
        }

        /// <summary>
        /// The return value is always an empty string; failures surface as exceptions from
        /// SaveChanges instead.
        /// </summary>
        public string CreateAreaSpaceAmenities(AreaSpaceAmenities model)
        {
            ixroLinControlPanelContext.AreaSpaceAmenities.Add(model);
            SaveAreaSpaceAmenities();
            return "";
        }

        public void CreateAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model)
        {
            ixroLinControlPanelContext.AreaSpaceAmenities.AddRange(model);
            SaveAreaSpaceAmenities();
        }

        public void UpdateAreaSpaceAmenities(AreaSpaceAmenities model)
        {
            // Only AreaId, CompanyId and Amenity are copied onto the tracked row; its other
            // properties keep their stored values.
            var getModel = GetAreaSpaceAmenity(s => model.Id == s.Id);

            getModel.AreaId = model.AreaId;
            getModel.CompanyId = model.CompanyId;
            getModel.Amenity = model.Amenity;
            SaveAreaSpaceAmenities();
        }

        public void UpdateAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model)
        {
            List<Guid> getModelIds = model.Select(s => s.Id).ToList();
            // All stored rows whose Id appears in model are loaded by one filtered query.
            var getModel = GetAreaSpaceAmenities(s => getModelIds.Contains(s.Id)).ToList();

            // Entries in model with no stored row are skipped; if model repeats an Id, the last
            // entry wins, e.g. two entries for Id X with Amenity A then B leave B.
            getModel.ForEach(s =>
            {
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.AreaId = a.AreaId;
                        s.CompanyId = a.CompanyId;
                        s.Amenity = a.Amenity;
                    }
                });
            });

            SaveAreaSpaceAmenities();
        }


        /// <summary>
        /// Remove only marks the instance for deletion; the save that follows writes it.
        /// </summary>
        public void DeleteAreaSpaceAmenities(AreaSpaceAmenities model)
        {
            ixroLinControlPanelContext.AreaSpaceAmenities.Remove(model);
            SaveAreaSpaceAmenities();
        }

        public void DeleteAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model)
        {
            ixroLinControlPanelContext.AreaSpaceAmenities.RemoveRange(model);
            SaveAreaSpaceAmenities();
        }

        /// <summary>
        /// Public, so callers can persist edits made directly to rows returned by the getters.
        /// </summary>
        public void SaveAreaSpaceAmenities()
        {
            ixroLinControlPanelContext.SaveChanges();
        }


    }
}
