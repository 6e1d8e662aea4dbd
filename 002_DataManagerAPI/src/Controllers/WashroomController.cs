/*
 * Serves washroom data and cleaning actions for callers who are not logged in, under
 * api/v2/Washroom. The read actions decrypt the AToken header to get a company id and either call
 * WashroomService directly or go through GetData. GetData walks each site, its area groups and
 * their areas and builds nested DTOs; when a filter is given, it attaches metric or task data and
 * drops empty branches. The write actions take area, task and metric identifiers from the request,
 * forward them to the service and answer with a fixed message. Every action reports failures as
 * Status 500 with the exception message in Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FensaTix.DomainObject;
using FensaTix.Service;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using VelbeMex.Enums;
using VelbeMex.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using VelbeMex.ViewModel;
using DataManagerAPI.Service;

namespace DataManagerAPI.Controllers
{
  [ApiController]
  [Route("api/v2/Washroom/[action]")]
  public class WashroomController : ControllerBase
  {
    /// <summary>
    /// One WashroomService per controller instance, created in the constructor and shared by all
    /// actions and GetData.
    /// </summary>
    private readonly WashroomService _washroomService;

    public WashroomController()
    {
      _washroomService = new WashroomService();
    }


    /// <summary>
    /// This method is used to fetch all area with Metric summary and Task summary
    /// </summary>
    /// <returns>List of WashroomSite Obj, containing Area info and WashroomMetricThreshold/WashroomTask depending on filter passed</returns>
    [AllowAnonymous]
    [HttpGet]
    public ApiResponse GetAreas()
    {
      var response = new ApiResponse();

      try
      {
        // If decryption throws or yields null, reading CompanyID fails and the catch returns
        // Status 500.
        var at = TORTELIOUtility.DecryptHexAccessToken(null, Request.Headers["AToken"],"");

        // With no filter, every area is listed and each area's Data stays null.
        response.Data = GetData(at.CompanyID);
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    [AllowAnonymous]
    [HttpGet]
    public ApiResponse GetMetrics()
    {
      var response = new ApiResponse();

      try
      {
        var at = TORTELIOUtility.DecryptHexAccessToken(null, Request.Headers["AToken"],"");

        // The Metric filter keeps every area, including those with no thresholds, and fills Data
        // with threshold DTOs.
        response.Data = GetData(at.CompanyID, WashroomDataTypeEnum.Metric);
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    [AllowAnonymous]
    [HttpGet]
    public ApiResponse GetTasks()
    {
      var response = new ApiResponse();

      try
      {
        var at = TORTELIOUtility.DecryptHexAccessToken(null, Request.Headers["AToken"],"");

        // The Task filter keeps only areas with at least one task, so groups and sites left empty
        // drop out of the result.
        response.Data = GetData(at.CompanyID, WashroomDataTypeEnum.Task);
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    [AllowAnonymous]
    [HttpGet]
    public ApiResponse GetTaskCountInfo()
    {
      var response = new ApiResponse();

      try
      {
        var at = TORTELIOUtility.DecryptHexAccessToken(null, Request.Headers["AToken"],"");

        // Counts come straight from the service for the caller's company, without the site tree.
        response.Data = _washroomService.GetTaskCountInfo(at.CompanyID);
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to create task by a non logged in person
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public ApiResponse CreateTask(long areaId, string metricCode, string triggerType)
    {
      var response = new ApiResponse();

      try
      {
        // QR is the trigger type when triggerType is null or empty; otherwise the type is looked
        // up by enum name.
        var enumTriggerType = WashroomTaskTriggerType.QR;
        if (triggerType.IsNotNullOrEmpty())
          enumTriggerType = VelbeMex.Utility.Utility.TryGetEnumByName<WashroomTaskTriggerType>(triggerType);

        _washroomService.CreateTask(areaId, metricCode, enumTriggerType);

        response.Message = "Task Created";
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to accept tasks by a non logged in person
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public ApiResponse AcceptTasks(long areaId)
    {
      var response = new ApiResponse();

      try
      {
        // These state changes take only ids from the query string and read no token; the area id
        // is forwarded as given.
        _washroomService.AcceptTasks(areaId);

        response.Message = "Task Accepted";
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to start cleaning of a Area by a non logged in person
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public ApiResponse StartCleaning(long areaId)
    {
      var response = new ApiResponse();

      try
      {
        _washroomService.StartCleaning(areaId);

        response.Message = "Cleaning Started";
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to complete a task by a non logged in person
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public ApiResponse CompleteTask(long areaId, long taskId)
    {
      var response = new ApiResponse();

      try
      {
        // Both ids are forwarded unchanged; this action does not check that the task belongs to
        // the area.
        _washroomService.CompleteTask(areaId, taskId);

        response.Message = "Task Completed";
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to complete cleaning of a Area by a non logged in person
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public ApiResponse CompleteCleaning(long areaId)
    {
      var response = new ApiResponse();

      try
      {
        _washroomService.CompleteCleaning(areaId);

        response.Message = "Cleaning Completed";
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }

    /// <summary>
    /// This method is used to reset the metric counter
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    [ActionName("Area/{areaId:long}/ResetMetricCurrentValue")]
    public ApiResponse ResetAreaMetricCurrentValue([FromRoute] long areaId, ResetMetricCurrentValueVM resetMetricCurrentValueVM)
    {
      // The route resolves to api/v2/Washroom/Area/{areaId}/ResetMetricCurrentValue, with the long
      // constraint on areaId. The view model is a complex type, so it binds from the JSON body,
      // and only its MetricCode is used.
      var response = new ApiResponse();

      try
      {
        _washroomService.ResetAreaMetricCurrentValue(areaId, resetMetricCurrentValueVM.MetricCode);
        response.Status = 200;
      }
      catch (Exception ex)
      {
        response.Status = 500;
        response.Error = ex.Message;
      }

      return response;
    }


    #region HelperClasses
    /// <summary>
    /// Selects what GetData attaches to each area; a null filter means no data at all.
    /// </summary>
    private enum WashroomDataTypeEnum
    {
      Metric,
      Task,
    }

    /// <summary>
    /// Top level of the returned tree: one entry for each site that kept at least one area group.
    /// </summary>
    public class WashroomSiteDTO
    {
      public long Id { get; set; }
      public string Name { get; set; }

      public List<WashroomAreaDTO> AreaGroupList { get; set; } = new List<WashroomAreaDTO>(); //this is used for returning all site and the area as per site

    }

    /// <summary>
    /// Used at two levels: for an area group only AreaList is filled, and for an area inside a
    /// group only Data may be set.
    /// </summary>
    public class WashroomAreaDTO
    {
      public long Id { get; set; }
      public string Name { get; set; }

      public int ProgressStatus { get; set; }

      /// <summary>
      /// This is used for returning all the area within the site except the areas those are marked as ParentAreaId i.e. the areas those are marked as AreaGroup
      /// </summary>
      public List<WashroomAreaDTO> AreaList { get; set; } = new List<WashroomAreaDTO>();
      /// <summary>
      /// Holds a list of WashroomMetricThresholdDTO or WashroomTaskDTO, as the filter chooses, and
      /// stays null when no filter is given.
      /// </summary>
      public object Data { get; set; } = null;

    }

    public class WashroomTaskDTO
    {
      public long Id { get; set; }
      public string MetricCode { get; set; }
      public bool IsActive { get; set; }
      public bool IsCompleted { get; set; }
    }

    public class WashroomMetricThresholdDTO
    {
      public long Id { get; set; }
      public string MetricCode { get; set; }
      public double ThresholdValue { get; set; }
      public double CurrentValue { get; set; }

      public DateTime LastUpdatedDateTime { get; set; } 
    }

    /// <summary>
    /// Wraps the site list so the response Data has a SiteList property.
    /// </summary>
    public class WashroomDataDTO
    {
        public List<WashroomSiteDTO> SiteList { get; set; }
    }
    #endregion

    /// <summary>
    /// Builds the site, area group and area levels from the service's site list and prunes upward:
    /// an area group is kept only if it ends up with areas, and a site only if it keeps a group.
    /// With the Task filter, a group whose two areas both have no tasks is dropped, and a site
    /// holding only that group is dropped too.
    /// </summary>
    private WashroomDataDTO GetData(long companyId, WashroomDataTypeEnum? filterByType = null)
    {
      var defaultSiteList = new List<WashroomSiteDTO>(); //this list is used to store all the site returned from the sp

      var siteList = _washroomService.GetSiteList(companyId);

      foreach (var site in siteList)
      {
        var siteDto = new WashroomSiteDTO()
        {
          Id = site.Id,
          Name = site.Name,
        }; 
        foreach (var area in site.AreaGroupList)
        {
          var areaGroupDto = new WashroomAreaDTO()
          {
            Id = area.Id,
            Name = area.Name,
            ProgressStatus = (int)area.ProgressStatus,
          };
          foreach (WashroomArea a in area.AreaList)
          {
            // The task list is fetched for every area even when the filter ignores it.
            var taskList = a.GetTaskList();
            var metricList = a.MetricThresholdList;

            var areaDto = new WashroomAreaDTO()
            {
              Id = a.Id,
              Name = a.Name,
              ProgressStatus = (int)a.ProgressStatus,
            };
            switch (filterByType)
            {
              case WashroomDataTypeEnum.Metric:
                // Each threshold's Metric must be non-null because its MetricCode is read; a null
                // here throws, and the calling action returns 500.
                areaDto.Data = metricList.Select(m => new WashroomMetricThresholdDTO()
                {
                  Id = m.Id,
                  MetricCode = m.Metric.MetricCode,
                  ThresholdValue = m.ThresholdValue,
                  CurrentValue = m.CurrentValue,
                  LastUpdatedDateTime =  m.LastUpdatedDateTime
                }).ToList();
                areaGroupDto.AreaList.Add(areaDto);
                break;
              case WashroomDataTypeEnum.Task:
                // An area with zero tasks is skipped entirely rather than listed with empty Data.
                if (taskList.Count() > 0)
                {
                  areaDto.Data = taskList.Select(task => new WashroomTaskDTO()
                  {
                    Id = task.Id,
                    MetricCode = task.MetricCode,
                    IsActive = task.IsActive,
                    IsCompleted = task.IsCompleted,
                  }).ToList();
                  areaGroupDto.AreaList.Add(areaDto);
                }
                break;
              default:
                areaGroupDto.AreaList.Add(areaDto);
                break;
            }
          }
          // A group is added only after its areas are processed, so the count reflects the filter.
          if (areaGroupDto.AreaList.Count() > 0)
            siteDto.AreaGroupList.Add(areaGroupDto);
        }
        if (siteDto.AreaGroupList.Count() > 0)
          defaultSiteList.Add(siteDto);
      }

      WashroomDataDTO result = new WashroomDataDTO()
      {
        SiteList = defaultSiteList
      };

      return result;
    }
  }
}
