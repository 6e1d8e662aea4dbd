/*
 * Reads and writes ESL-area-space link rows through one database context that the service keeps
 * for its whole life. Reads filter with caller-supplied expressions, and rows come back tracked by
 * that context. Each write adds, removes or copies AreaId and EslId onto tracked rows, then calls
 * SaveEslAreaSpaceLinks, which saves every pending change in the shared context, not only this
 * call's.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Services
{
    public class EslAreaSpaceLinkService : IEslAreaSpaceLinksService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext();
        public EslAreaSpaceLinkService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        public EslAreaSpaceLinks GetEslAreaSpaceLink(System.Linq.Expressions.Expression<Func<EslAreaSpaceLinks, bool>> where)
        {
            // The filter is an expression tree, so the query provider can translate it;
            // FirstOrDefault returns null when no row matches.
            return retailCamControlPanelContext.EslAreaSpaceLinks.Where(where).FirstOrDefault();
        }

        public EslAreaSpaceLinks GetEslAreaSpaceLinksById(Guid id)
        {
            return retailCamControlPanelContext.EslAreaSpaceLinks.Where(s => s.Id == id).FirstOrDefault();
        }

        public IEnumerable<EslAreaSpaceLinks> GetAllEslAreaSpaceLinks()
        {
            // The set is returned unexecuted, so each enumeration by the caller runs a fresh
            // query.
            return retailCamControlPanelContext.EslAreaSpaceLinks;
        }

        public IEnumerable<EslAreaSpaceLinks> GetEslAreaSpaceLinks(System.Linq.Expressions.Expression<Func<EslAreaSpaceLinks, bool>> where)
        {
            // Deferred as well: the query runs only when the caller enumerates it.
            return retailCamControlPanelContext.EslAreaSpaceLinks.Where(where);
        }

        public string CreateEslAreaSpaceLinks(EslAreaSpaceLinks model)
        {
            retailCamControlPanelContext.EslAreaSpaceLinks.Add(model);
            SaveEslAreaSpaceLinks();

            return "";
        }

        public void CreateEslAreaSpaceLinksList(List<EslAreaSpaceLinks> model)
        {
            retailCamControlPanelContext.EslAreaSpaceLinks.AddRange(model);
            SaveEslAreaSpaceLinks();
        }

        public void UpdateEslAreaSpaceLinks(EslAreaSpaceLinks model)
        {
            // If no stored row has this Id, nothing is copied, but the save below still runs.
            EslAreaSpaceLinks oldModel = GetEslAreaSpaceLinks(s => model.Id == s.Id).FirstOrDefault();
            if (oldModel != null)
            {
                oldModel.AreaId = model.AreaId;
                oldModel.EslId = model.EslId;
            }

            SaveEslAreaSpaceLinks();
        }

        public void UpdateEslAreaSpaceLinksList(List<EslAreaSpaceLinks> model)
        {
            List<Guid> getModelIds = model.Select(s => s.Id).ToList();
            // Collecting the Ids first lets one query load every matching row; input Ids with no
            // stored row are ignored.
            List<EslAreaSpaceLinks> oldModels = GetEslAreaSpaceLinks(s => getModelIds.Contains(s.Id)).ToList();
            // Each loaded row is checked against every input item. If an Id appears twice, say
            // with AreaId A and then B, the row ends with B.
            oldModels.ForEach(s =>
            {
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.AreaId = a.AreaId;
                        s.EslId = a.EslId;
                    }
                });
            });
            SaveEslAreaSpaceLinks();
        }

        public void DeleteEslAreaSpaceLinks(EslAreaSpaceLinks model)
        {
            retailCamControlPanelContext.EslAreaSpaceLinks.Remove(model);
            SaveEslAreaSpaceLinks();
        }

        public void DeleteEslAreaSpaceLinks(List<EslAreaSpaceLinks> model)
        {
            retailCamControlPanelContext.EslAreaSpaceLinks.RemoveRange(model);
            SaveEslAreaSpaceLinks();
        }

        public void SaveEslAreaSpaceLinks()
        {
            // All changes tracked by the context are written in one SaveChanges call.
            retailCamControlPanelContext.SaveChanges();
        }


    }
}
