/*
 * Dashboards and templates share one table and are told apart by IsTemplate. GetDashboard fetches
 * by id and kind and throws when either doesn't match, so the update and single-read paths reject
 * an id of the wrong kind. Instances are created from a template of the same company and copy its
 * content when none is given, while templates are saved as given. Both kinds are updated through
 * Update, which changes only name and content. The widget methods pass straight through to their
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Utility;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The companies' dashboards: templates, the instances saved from them, and the saved widgets.
    /// </summary>
    public class DashboardManager
    {
        private readonly DashboardsRepository _dashboardsRepository = new DashboardsRepository();
        private readonly WidgetInstancesRepository _widgetInstancesRepository = new WidgetInstancesRepository();

        /// <summary>
        /// The published dashboard instances of the access token's company.
        /// </summary>
        public object GetAccessibleDashboards(string encryptedAccessToken)
        {
            // The company comes from the decrypted token, not from the caller, so the list is
            // limited to that company; a null decryption result ends the call.
            var token = TORTELIOUtility.DecryptAToken(encryptedAccessToken) ?? throw new Exception("Invalid access token");
            return _dashboardsRepository.GetWhere(w => !w.IsTemplate && w.IsPublish && w.CompanyId == token.CompanyID)
                .OrderBy(o => o.Name)
                .Select(s => new DashboardVM { Id = s.Id, Name = s.Name })
                .ToList();
        }

        public void UpdateInstance(long instanceId, UpdateDashboardVM updateDashboardVM)
        {
            // Passing false makes a template id fail with "Dashboard not found" instead of
            // updating the template.
            Update(GetDashboard(instanceId, false), updateDashboardVM);
        }

        /// <summary>
        /// Saves an instance from a template of the company and gives back its id. An instance given no content takes
        /// the template's.
        /// </summary>
        public object CreateInstance(DashboardInstanceCreationVM dashboardInstanceCreationVM)
        {
            Dashboards template = GetDashboard(dashboardInstanceCreationVM.TemplateId, true);
            // A template of another company is reported with the same message as a missing one, so
            // the caller can't tell the two apart.
            if (template.CompanyId != dashboardInstanceCreationVM.CompanyId)
            {
                throw new Exception("Template not found");
            }
            // Content falls back to the template's when the request's is null or empty; the other
            // fields, including Parameters and IsPublish, come from the request as given.
            var instance = new Dashboards
            {
                IsTemplate = false,
                ServerGuid = dashboardInstanceCreationVM.ServerGuid.ToString(),
                CompanyId = dashboardInstanceCreationVM.CompanyId,
                TemplateId = template.Id,
                FolderId = dashboardInstanceCreationVM.FolderId,
                Name = dashboardInstanceCreationVM.Name,
                Content = string.IsNullOrEmpty(dashboardInstanceCreationVM.Content) ? template.Content : dashboardInstanceCreationVM.Content,
                Parameters = dashboardInstanceCreationVM.Parameters,
                DashboardGuid = dashboardInstanceCreationVM.DashboardGuid,
                IsPublish = dashboardInstanceCreationVM.IsPublish,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            _dashboardsRepository.Create(instance);
            // Id is read after Create, so the caller gets the value Create left on the entity.
            return instance.Id;
        }

        /// <summary>
        /// Saves a template and gives back its id.
        /// </summary>
        public object CreateTemplate(DashboardTemplateCreationVM dashboardTemplateCreationVM)
        {
            // Unlike CreateInstance, no template or company lookup is made, and TemplateId is
            // copied from the request as it is.
            var template = new Dashboards
            {
                IsTemplate = true,
                ServerGuid = dashboardTemplateCreationVM.ServerGuid.ToString(),
                CompanyId = dashboardTemplateCreationVM.CompanyId,
                TemplateId = dashboardTemplateCreationVM.TemplateId,
                FolderId = dashboardTemplateCreationVM.FolderId,
                Name = dashboardTemplateCreationVM.Name,
                Content = dashboardTemplateCreationVM.Content,
                Parameters = dashboardTemplateCreationVM.Parameters,
                DashboardGuid = dashboardTemplateCreationVM.DashboardGuid,
                IsPublish = dashboardTemplateCreationVM.IsPublish,
                CreatedUtcDateTime = DateTime.UtcNow
            };
            _dashboardsRepository.Create(template);
            return template.Id;
        }

        public void UpdateTemplate(long templateId, UpdateDashboardVM updateDashboardVM)
        {
            Update(GetDashboard(templateId, true), updateDashboardVM);
        }

        public object GetDashboardInstances(long instanceId)
        {
            // Returns the stored entity itself rather than a view model, and a template id is
            // refused as "Dashboard not found".
            return GetDashboard(instanceId, false);
        }

        public void CreateWidget(WidgetInstances widgetInstances)
        {
            _widgetInstancesRepository.Create(widgetInstances);
        }

        public List<WidgetInstances> GetCompanyWidgetList(long companyId)
        {
            return _widgetInstancesRepository.GetWhere(w => w.CompanyId == companyId);
        }

        public WidgetInstances GetWidgetById(long widgetId)
        {
            // Unlike GetDashboard, no not-found exception is thrown here; the caller gets whatever
            // GetOne returns.
            return _widgetInstancesRepository.GetOne(w => w.Id == widgetId);
        }

        private Dashboards GetDashboard(long id, bool isTemplate)
        {
            // Both id and kind must match: for example, instance 12 requested as a template gives
            // "Template not found".
            return _dashboardsRepository.GetOne(w => w.Id == id && w.IsTemplate == isTemplate)
                ?? throw new Exception(isTemplate ? "Template not found" : "Dashboard not found");
        }

        /// <summary>
        /// Sets the name and content given; a field left out keeps its value.
        /// </summary>
        private void Update(Dashboards dashboard, UpdateDashboardVM updateDashboardVM)
        {
            // A null field keeps its stored value, while an empty string is written and clears it.
            if (updateDashboardVM.Name != null) dashboard.Name = updateDashboardVM.Name;
            if (updateDashboardVM.Content != null) dashboard.Content = updateDashboardVM.Content;
            // UpdatedUtcDateTime is stamped even when neither field changed.
            dashboard.UpdatedUtcDateTime = DateTime.UtcNow;
            _dashboardsRepository.Update(dashboard);
        }
    }
}
