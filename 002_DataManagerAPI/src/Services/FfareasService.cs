/*
 * Loads, adds, changes and removes Ffareas rows through a context passed in from outside. Read
 * filters are expressions, so they run inside the database query. Updates load the stored rows and
 * copy fields onto them, and the context's change tracking turns that into the write. Every write
 * saves at once through SaveFfareas, which also writes any other pending changes held by the same
 * context.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Reads and writes Ffareas. Works through the context it is given; every create, update or delete saves at once.
    /// </summary>
    public class FfareasService : IFfareasService
    {
        /// <summary>
        /// Set once by the constructor and shared by every method, so one save writes all of its
        /// pending changes.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public FfareasService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public Ffareas GetFfarea(Expression<Func<Ffareas, bool>> where)
        {
            return retailCamControlPanelContext.Ffareas.Where(where).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no area has this Id.
        /// </summary>
        public Ffareas GetFfareasById(long id)
        {
            return retailCamControlPanelContext.Ffareas.Where(s => s.Id == id).FirstOrDefault();
        }

        public IEnumerable<Ffareas> GetAllFfareas()
        {
            // Returns the set itself; nothing loads until the caller enumerates it, and each
            // enumeration queries again.
            return retailCamControlPanelContext.Ffareas;
        }

        public IEnumerable<Ffareas> GetFfareas(Expression<Func<Ffareas, bool>> where)
        {
            return retailCamControlPanelContext.Ffareas.Where(where);
        }

        /// <summary>
        /// Gives the Id the database assigned to the new row.
        /// </summary>
        public string CreateFfareas(Ffareas model)
        {
            retailCamControlPanelContext.Ffareas.Add(model);
            SaveFfareas();
            return model.Id.ToString();
        }

        public void CreateFfareasList(List<Ffareas> model)
        {
            // One SaveChanges call writes the whole list, after which each model carries its
            // database Id.
            retailCamControlPanelContext.Ffareas.AddRange(model);
            SaveFfareas();
        }

        public void UpdateFfareas(Ffareas model)
        {
            // A model whose Id has no stored row changes nothing.
            Ffareas oldModel = GetFfareas(s => model.Id == s.Id).FirstOrDefault();
            if (oldModel != null)
            {
                oldModel.BranchId = model.BranchId;
                oldModel.Name = model.Name;
                oldModel.AreaCode = model.AreaCode;
                oldModel.AreaType = model.AreaType;
                oldModel.AreaGroupTypeId = model.AreaGroupTypeId;
                oldModel.FollowSiteOperatingHour = model.FollowSiteOperatingHour;
                // IsDeleted is only copied here; DeleteFfareas is what removes a row.
                oldModel.IsDeleted = model.IsDeleted;
            }
            // Runs even when no row matched, and then writes only other pending changes on the
            // shared context.
            SaveFfareas();
        }

        public void UpdateFfareasList(List<Ffareas> model)
        {
            List<long> getModelIds = model.Select(s => s.Id).ToList();
            // The Id list goes into the query, so all matching rows load at once; input Ids with
            // no stored row are skipped.
            List<Ffareas> oldModels = GetFfareas(s => getModelIds.Contains(s.Id)).ToList();
            oldModels.ForEach(s =>
            {
                // Every input is checked against every stored row, so a repeated Id is applied in
                // list order and the last wins: inputs with Id 5 named A then B leave the row
                // named B.
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.BranchId = a.BranchId;
                        s.Name = a.Name;
                        s.AreaCode = a.AreaCode;
                        s.AreaType = a.AreaType;
                        s.AreaGroupTypeId = a.AreaGroupTypeId;
                        s.FollowSiteOperatingHour = a.FollowSiteOperatingHour;
                        s.IsDeleted = a.IsDeleted;
                    }
                });
            });
            SaveFfareas();
        }

        public void DeleteFfareas(Ffareas model)
        {
            retailCamControlPanelContext.Ffareas.Remove(model);
            SaveFfareas();
        }

        public void DeleteFfareas(List<Ffareas> model)
        {
            retailCamControlPanelContext.Ffareas.RemoveRange(model);
            SaveFfareas();
        }

        private void SaveFfareas()
        {
            retailCamControlPanelContext.SaveChanges();
        }
    }
}
