/*
 * Returns the pages reachable with an encrypted access token. Each Page from PageManager is
 * converted into a PageVM with AutoMapper before it is sent. A fresh mapper configuration is built
 * on every call.
 */
using System;
using System.Linq;
using AutoMapper;
using VelbeMex.ViewModel;
using FensaTix.v3.Domain.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using FensaTix.v3.Domain.Objects;

namespace DataManagerAPI.v3.Controllers
{
    [ApiController]
    [Route("api/v3/[action]")]
    public class PageController : ControllerBase
    {
        private readonly PageManager _pageManager;
        public PageController(){
            _pageManager = new PageManager();
        }

        [HttpGet]
        [AllowAnonymous]
        [ActionName("Access/Pages")]
        public IActionResult GetAccessiblePages(string encryptedAccessToken){
            try {
                var pageMapper = GetPageMapper();
                var result = _pageManager.GetAccessiblePages(encryptedAccessToken);
                // Select is lazy, so each Page is mapped while the response is being serialized,
                // after this method has returned.
                return Ok(result.Select(page => pageMapper.Map<PageVM>(page)));
            }
            catch (Exception e) {
                return BadRequest(e.Message);
            }
        }

        private IMapper GetPageMapper() {
            // Only the Page-to-PageVM map is registered. It relies on AutoMapper's convention of
            // pairing members by name.
            var configuration = new MapperConfiguration(cfg => cfg.CreateMap<Page, PageVM>());
            return new Mapper(configuration);
        }
    }
}
