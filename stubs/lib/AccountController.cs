// Sign-in stand-in: the program fetches its JWT from /Account/AuthorizeUser?internalToken=… on its own address, and the
// controller that served it is not part of this code. This plain stand-in issues, for any internal token it is given, a JWT
// signed with the DataManagerJwt secret, issuer and audience of Config.json, as Startup validates them.
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using DataManagerAPI.Databases;
using DataManagerAPI.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;

namespace DataManagerAPI.Stubs
{
    [AllowAnonymous]
    [Route("Account")]
    public class AccountController : ControllerBase
    {
        [HttpGet("AuthorizeUser")]
        public ActionResult<JwtTokenVM> AuthorizeUser(string internalToken)
        {
            if (string.IsNullOrEmpty(internalToken))
            {
                return Unauthorized();
            }
            JwtTokenObject jwt = Config.GetJwtToken();
            DateTime expiration = DateTime.UtcNow.AddHours(12);
            var token = new JwtSecurityToken(
                issuer: jwt.ValidIssuer,
                audience: jwt.ValidAudience,
                claims: new[] { new Claim(ClaimTypes.Name, "internal") },
                expires: expiration,
                signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt.Secret)), SecurityAlgorithms.HmacSha256));
            return new JwtTokenVM { jwtToken = new JwtSecurityTokenHandler().WriteToken(token), expiration = expiration };
        }
    }
}
