/*
 * Declares a query returning file paths of videos still pending upload, chosen by an integer file
 * type code.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;

namespace DataManagerAPI.Services
{
    public interface IFfVideoScheduleService
    {
        List<string> GetPendingUploadVideoFilepathList(int FileType);
    }
}
