using System;
using System.Collections.Generic;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using Newtonsoft.Json;
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// Keeps the data prepared for a patching job (a metric's scaled values per entity) until the job is patched; then
    /// each entity's counting data is patched through DataManupulationManager.
    /// </summary>
    public class DataPreparationManager
    {
        private readonly DataPreparationJobsRepository _dataPreparationJobsRepository = new DataPreparationJobsRepository();

        /// <summary>
        /// Keeps the job's data; preparing a job again replaces what was kept and makes it patchable again.
        /// </summary>
        public void PrepareData(DataPreparationVM dataPreparationVM)
        {
            if (string.IsNullOrEmpty(dataPreparationVM.JobId))
            {
                throw new Exception("JobId cannot be blank");
            }
            if (dataPreparationVM.Data == null || dataPreparationVM.Data.Count == 0)
            {
                throw new Exception("Data cannot be empty");
            }
            _dataPreparationJobsRepository.Upsert(new DataPreparationJobs
            {
                JobId = dataPreparationVM.JobId,
                Metric = dataPreparationVM.Metric,
                TimeGranularity = dataPreparationVM.TimeGranularity,
                Data = JsonConvert.SerializeObject(dataPreparationVM.Data),
                CreatedUtcDateTime = DateTime.UtcNow,
                PatchedUtcDateTime = null
            });
        }

        /// <summary>
        /// Patches the counting data of each entity of the job (EntityType is the granularity) and marks the job
        /// patched; a job patched already is refused.
        /// </summary>
        public void PatchData(string jobId)
        {
            DataPreparationJobs job = _dataPreparationJobsRepository.GetOne(w => w.JobId == jobId) ?? throw new Exception("Job not found");
            if (job.PatchedUtcDateTime != null)
            {
                throw new Exception("Job already patched");
            }
            var dataManupulationManager = new DataManupulationManager();
            foreach (Data data in JsonConvert.DeserializeObject<List<Data>>(job.Data))
            {
                dataManupulationManager.PatchData(new DataPacthingVM
                {
                    DataType = DataTypeEnum.CountingData,
                    GranularityType = (GranularityTypeEnum)data.EntityType,
                    GranularityTypeId = data.EntityTypeId.ToString(),
                    TriggerSource = DataPatchingTriggerSource.AutoPatching,
                    PatchedByUserId = 0,
                    Payload = new { job.JobId, job.Metric, job.TimeGranularity, data.ScaledValues }
                });
            }
            job.PatchedUtcDateTime = DateTime.UtcNow;
            _dataPreparationJobsRepository.Update(job);
        }
    }
}
