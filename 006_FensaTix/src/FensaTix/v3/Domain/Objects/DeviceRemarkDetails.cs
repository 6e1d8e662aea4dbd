using System;
using FensaTix.Database.Remark;
using FensaTix.Repository;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A remark on a device (EntityTypeId is its company serial): its detail is where the device was allocated
    /// when the remark was made.
    /// </summary>
    public class DeviceRemarkDetails : EntityRemarkDecorator
    {
        public DeviceRemarkDetails(EntityRemark entityRemark) : base(entityRemark) { }

        public override void SaveDetail(EntityRemark entityRemark)
        {
            Device device = new Device(entityRemark.EntityTypeId);
            new DeviceRemarkDetailRepository().Create(new DeviceRemarkDetail
            {
                Id = Guid.NewGuid().ToString(),
                EntityRemarkId = entityRemark.Id,
                CurrentAllocatedCompanyId = device.CompanyId,
                CurrentAllocatedBranchId = device.BranchId,
                CurrentAllocatedServerGuid = device.ServerGuid
            });
        }

        protected override object GetDetail()
        {
            return new DeviceRemarkDetailRepository().GetOne(d => d.EntityRemarkId == Id);
        }
    }
}
