using FensaTix.Database.Remark;

namespace FensaTix.Repository
{
    /// <summary>
    /// The remarks on entities of any type.
    /// </summary>
    public class EntityRemarkRepository : Repository<remarkContext, EntityRemark>
    {
        public EntityRemark GetOneById(string id)
        {
            return GetOne(remark => remark.Id == id);
        }
    }
}
