/*
 * Takes a JSON array of sales rows for one company and turns each row's branch code into that
 * company's branch id. Rows are then split by their (date, branch) pair. Pairs not yet stored are
 * bulk created. Stored records whose pair appears in the import get the imported values and are
 * bulk updated. Any exception becomes a status of 500 with its message in the response instead of
 * being thrown.
 */
using AutoMapper;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.Services;
using VelbeMex.ImportRuleViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class SalesTransactionController : ControllerBase
    {
        readonly SalesTransactionService salesTransactionService;
        readonly FfBranchService ffBranchService;

        /// <summary>
        /// Both services are built here with new, not injected, so each controller instance owns
        /// its own pair.
        /// </summary>
        public SalesTransactionController()
        {
            salesTransactionService = new SalesTransactionService();
            ffBranchService = new FfBranchService(); 
        }


        #region BulkImportSalesData
        [HttpPost]
        [AllowAnonymous]
        public VelbeMex.ViewModel.ApiResponse BulkImportSalesData(long CompanyId, [FromBody] object bodyJson)
        {
            VelbeMex.ViewModel.ApiResponse response = new VelbeMex.ViewModel.ApiResponse();

            // The untyped body is written back to a JSON string so it can be read again as a typed
            // list. A body that isn't an array of these rows throws, and that ends in the catch.
            var body = bodyJson.Serialize(false);
            try
            {
                var result = new ViewModels.ResponseVM();

                var test = JsonConvert.DeserializeObject<List<BulkImportSalesDataVM>>(body);
                var BranchCodeList = test.Select(s => s.BranchCode).Distinct().ToList();

                // Only branches of this CompanyId whose codes appear in the import are loaded. A
                // code that belongs only to another company therefore doesn't resolve.
                var ThisCompBranchList = ffBranchService.GetBranches(w => w.CompanyId == CompanyId && BranchCodeList.Contains(w.BranchCode));

                var config = new MapperConfiguration(cfg =>
                {
                    // BranchId is the Id of the loaded branch with the row's code, or 0 when there
                    // is none. For example, with codes A and B where only A is loaded, B rows get
                    // 0. The other properties map by name.
                    cfg.CreateMap<BulkImportSalesDataVM, SalesTransactions>()
                    .ForMember(dest => dest.Id, opt => opt.Ignore()) // Ignore mapping for the 'Id' property
                    .ForMember(dest => dest.TransactionCount, opt => opt.MapFrom(src => src.TransactionCount))
                    .ForMember(dest => dest.SalesAmount, opt => opt.MapFrom(src => src.SalesAmount))
                    .ForMember(dest => dest.BranchId, opt => opt.MapFrom(src => (ThisCompBranchList.Where(w => w.BranchCode == src.BranchCode).FirstOrDefault().IsNullOrEmpty() ? 0 : ThisCompBranchList.Where(w => w.BranchCode == src.BranchCode).First().Id)));
                });
                var importMapper = config.CreateMapper();

                // A row whose branch code the company doesn't hold maps to branch 0 and is not imported.
                var finalList = importMapper.Map<List<SalesTransactions>>(test).Where(w => w.BranchId != 0).ToList();

                var branchIdList = finalList.Select(s => s.BranchId).Distinct().ToList();
               
                // Every stored transaction of the resolved branches is loaded, whatever its date.
                // The match on date comes after, in memory.
                var existingTransactions = salesTransactionService.GetSalesTransaction(w => branchIdList.Contains(w.BranchId)).ToList();
                // Create a HashSet for quick lookups of existing transactions based on Date and BranchId
                var pairsA = new HashSet<(DateTime Date, long BranchId)>(existingTransactions.Select(t => (t.Date, t.BranchId)));

                // Filter the imported transactions to include only new transactions
                var SaleTransactionNotExistList = finalList.Where(t => !pairsA.Contains((t.Date, t.BranchId))).ToList();
                var SalesTransactionExistList = finalList.Where(t => pairsA.Contains((t.Date, t.BranchId))).ToList();

                // These are the stored records to update. They keep their own Id, so the update
                // targets the existing rows.
                var NDBBulkCreateList = existingTransactions.Where(a => (SalesTransactionExistList.Any(e => e.Date == a.Date && e.BranchId == a.BranchId))).ToList();

                var Nconfig = new MapperConfiguration(cfg =>
                {
                    // Id is ignored, so copying an imported row onto a stored record overwrites
                    // its values but keeps its key.
                    cfg.CreateMap<SalesTransactions, SalesTransactions>()
                    .ForMember(dest => dest.Id, opt => opt.Ignore()) // Ignore mapping for the 'Id' property
                    .ForMember(dest => dest.TransactionCount, opt => opt.MapFrom(src => src.TransactionCount))
                    .ForMember(dest => dest.SalesAmount, opt => opt.MapFrom(src => src.SalesAmount));
                });
                var mapper = Nconfig.CreateMapper();

                NDBBulkCreateList = NDBBulkCreateList.Select((record) =>
                {

                    // When several imported rows share one date and branch, the first one is
                    // copied.
                    var existingTransaction = SalesTransactionExistList.FirstOrDefault(t => t.Date == record.Date && t.BranchId == record.BranchId);

                    if (existingTransaction != null)
                    {
                        mapper.Map(existingTransaction, record);

                    }
                    return record;
                }).ToList();


                // Creates run before updates, and an exception in either goes to the catch block.
                salesTransactionService.BulkCreateSalesTransaction(SaleTransactionNotExistList);
                salesTransactionService.BulkUpdateSalesTransaction(NDBBulkCreateList);
            }

            catch (Exception e)
            {
                response.Status = 500;
                response.Error = e.Message;
            }
            // On success the response is returned as it was constructed.
            return response;
        }
        #endregion
    }
}
