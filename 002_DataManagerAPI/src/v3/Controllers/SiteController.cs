/*
 * Provides writes to per-site settings and reads of sites under api/v3/Site/..., delegating each
 * call to the SiteManager built with the controller. The {siteId:long} constraint makes a
 * non-numeric id fail route matching, so that request gets 404 and never reaches the method.
 * Inside the methods, manager exceptions become 400 with their message, and the setters return an
 * empty 200.
 */
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Services;
using FensaTix.v3.Domain.Objects;
using System;
using VelbeMex.ViewModel;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;

namespace DataManagerAPI.v3.Controllers
{
    [Route("api/v3/[action]")]
    [ApiController]
    public class SiteController : ControllerBase
    {
        private readonly SiteManager _siteManager;

        public SiteController()
        {
            _siteManager = new SiteManager();
        }

        [AllowAnonymous, HttpPost, ActionName("Site/{siteId:long}/Settings/WifiDwellTime")]
        public IActionResult SetWifiDwellTime([FromRoute] long siteId, WifiDwellTimeVM wifiDwellTimeVM)
        {
            try
            {
                _siteManager.SetWifiDwellTime(siteId, wifiDwellTimeVM);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpPost, ActionName("Site/{siteId:long}/Settings/GeoCoordinate")]
        public IActionResult SetGeoCoordinate([FromRoute] long siteId, GeoCoordinateVM geoCoordinate)
        {
            try
            {
                _siteManager.SetGeoCoordinate(siteId, geoCoordinate);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// The list is read from the JSON body; an empty array still reaches the manager as an
        /// empty list.
        /// </summary>
        [AllowAnonymous, HttpPost, ActionName("Site/{siteId:long}/Settings/OperatingHours")]
        public IActionResult SetOperatingHours([FromRoute] long siteId, [FromBody] List<OperatingHour> operatingHours)
        {
            try
            {
                _siteManager.SetOperatingHours(siteId, operatingHours);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Two route values select the site: POST api/v3/Site/abc/12 passes serverGuid "abc" and
        /// siteId 12. This uses a two-argument GetSite, unlike the single-argument one used below.
        /// </summary>
        [AllowAnonymous, HttpPost, ActionName("Site/{serverGuid}/{siteId:long}")]
        public IActionResult GetSite([FromRoute] string serverGuid, [FromRoute] long siteId)
        {
            try
            {
                Site site = _siteManager.GetSite(serverGuid, siteId);
                return Ok(site);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [AllowAnonymous, HttpGet, ActionName("Site/{siteId:long}/CheckoutPrediction")]
        public IActionResult GetSiteCheckoutPrediction([FromRoute] long siteId)
        {
            try
            {
                // Chained call: a null site from GetSite would throw here and be reported as 400
                // like any other failure.
                return Ok(_siteManager.GetSite(siteId).GetSiteCheckoutPrediction());
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
