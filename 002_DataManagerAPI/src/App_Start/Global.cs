/*
 * ASP.NET Core middleware that, on each request, calls the account service's LoginWithToken twice,
 * once in BeginInvoke and once in AuthInvoke, before passing the request down the pipeline. It
 * then runs an empty EndInvoke after the rest of the pipeline returns.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Service;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace DataManagerAPI.App_Start
{
    public class Global
    {
        private readonly RequestDelegate next;
        private readonly RetailCamControlPanelContext _rccpContext;
        private readonly AccountService _accountService;

        public Global(RequestDelegate next, RetailCamControlPanelContext rccpContext, AccountService accountService)
        {
            this.next = next;
            _rccpContext = rccpContext;
            _accountService = accountService;
        }

        public async Task Invoke(HttpContext context)
        {
            BeginInvoke(context);

            AuthInvoke(context);

            // EndInvoke runs only after every later middleware and the endpoint have finished. If
            // any of them throws, the exception leaves Invoke here and EndInvoke is skipped.
            await next.Invoke(context);

            EndInvoke(context);
        }

        private void BeginInvoke(HttpContext context)
        {
            _accountService.LoginWithToken();
        }
        private void AuthInvoke(HttpContext context)
        {
            _accountService.LoginWithToken();
        }

        private void EndInvoke(HttpContext context)
        {
        }
    }
}
