using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.SiteCounts.Domain.ViewModels;
using MetaModels.RCCP;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Dapper;
using FensaTix.Domain.Objects.BasicModels;
using FensaTix.Domain.Objects.InternalDataSetModels;
using FensaTix.Domain.Utility;
using FensaTix.FFC.HadesModule.Domain;
using FensaTix.FFC.HadesModule.Service.Utility;
using FensaTix.TORTELIOEnum;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using FensaTix.v3.Domain.Objects;
using MetaUtility;
using Service.Utility;

namespace FensaTix.Domain.Services
{
    /// <summary>
    /// Holds area operations for the service layer.
    /// </summary>
    public class AreaManager
    {
        /// <summary>
        /// Takes an area id and currently changes nothing; callers get no error and no deletion.
        /// </summary>
        public void DeleteArea(long areaId)
        {

        }
    }
}
