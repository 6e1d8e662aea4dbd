/*
 * Declares an area deletion entry point that takes an area id; as shown, the call reads and
 * changes nothing and returns at once, so it has no effect.
 */
using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using FensaTix.TORTELIOEnum;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using FensaTix.v3.Domain.Objects;

namespace FensaTix.Domain.Services
{
    public class AreaManager
    {
        public void DeleteArea(long areaId)
        {

        }
    }
}
