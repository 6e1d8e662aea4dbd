/*
 * Handles storage of AreaSpaceImages rows, each carrying an AreaId and an ImagePath, through one
 * context instance held in a field. Reads return the first row matching a predicate or an
 * unenumerated query over the set. Every write stages its change and then calls
 * SaveAreaSpaceImages, so each create, update or delete call persists at once. The update methods
 * load tracked rows, overwrite AreaId and ImagePath from the given models, and save.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Services
{
    public class AreaSpaceImagesService : IAreaSpaceImagesService
    {
        /// <summary>
        /// The same instance serves all reads and writes, so rows read here remain tracked for the
        /// saves.
        /// </summary>
        private readonly RetailCamControlPanelContext ixroLinControlPanelContext = new RetailCamControlPanelContext();

        public AreaSpaceImagesService(RetailCamControlPanelContext ixroLinControlPanelContext)
        {
            this.ixroLinControlPanelContext = new RetailCamControlPanelContext();
        }

        /// <summary>
        /// Null is returned when no row matches.
        /// </summary>
        public AreaSpaceImages GetAreaSpaceImage(Expression<Func<AreaSpaceImages, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceImages.Where(where).FirstOrDefault();
        }

        public AreaSpaceImages GetAreaSpaceImagesById(Guid id)
        {
            return ixroLinControlPanelContext.AreaSpaceImages.Where(s => s.Id == id).FirstOrDefault();
        }

        public IEnumerable<AreaSpaceImages> GetAllAreaSpaceImages()
        {
            return ixroLinControlPanelContext.AreaSpaceImages;
        }

        /// <summary>
        /// Filtering is done by the context's query provider because the predicate is an
        /// expression; the sequence stays deferred until enumerated.
        /// </summary>
        public IEnumerable<AreaSpaceImages> GetAreaSpaceImages(Expression<Func<AreaSpaceImages, bool>> where)
        {
            return ixroLinControlPanelContext.AreaSpaceImages.Where(where);
        }

        /// <summary>
        /// The empty string is returned unconditionally after saving.
        /// </summary>
        public string CreateAreaSpaceImages(AreaSpaceImages model)
        {
            ixroLinControlPanelContext.AreaSpaceImages.Add(model);
            SaveAreaSpaceImages();
            return "";
        }

        public void CreateAreaSpaceImagesList(List<AreaSpaceImages> model)
        {
            ixroLinControlPanelContext.AreaSpaceImages.AddRange(model);
            SaveAreaSpaceImages();
        }

        public void UpdateAreaSpaceImages(AreaSpaceImages model)
        {
            // When no stored row has model.Id, nothing is copied, but the save still runs and
            // writes any other pending changes on the context.
            var getModel = GetAreaSpaceImages(s => model.Id == s.Id).FirstOrDefault();

            if (getModel != null) {
                getModel.AreaId = model.AreaId;
                getModel.ImagePath = model.ImagePath;
            }
            SaveAreaSpaceImages();
        }

        public void UpdateAreaSpaceImagesList(List<AreaSpaceImages> model)
        {
            List<Guid> getModelIds = model.Select(s => s.Id).ToList();
            // One query loads every stored row whose Id appears in model.
            var getModel = GetAreaSpaceImages(s => getModelIds.Contains(s.Id)).ToList();

            // Rows are matched to model entries by Id; unmatched entries are ignored, and a
            // repeated Id ends with the values of its last entry.
            getModel.ForEach(s =>
            {
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.AreaId = a.AreaId;
                        s.ImagePath = a.ImagePath;
                    }
                });
            });
            SaveAreaSpaceImages();
        }


        public void DeleteAreaSpaceImages(AreaSpaceImages model)
        {
            ixroLinControlPanelContext.AreaSpaceImages.Remove(model);
            SaveAreaSpaceImages();
        }

        /// <summary>
        /// RemoveRange marks every given instance, and one save deletes them together.
        /// </summary>
        public void DeleteAreaSpaceImages(List<AreaSpaceImages> model)
        {
            ixroLinControlPanelContext.AreaSpaceImages.RemoveRange(model);
            SaveAreaSpaceImages();
        }

        /// <summary>
        /// Public, letting callers save edits made to rows returned by the getters.
        /// </summary>
        public void SaveAreaSpaceImages()
        {
            ixroLinControlPanelContext.SaveChanges();
        }


    }
}
