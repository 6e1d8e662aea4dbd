/*
 * Attaches an entity reference, a numeric type plus a string id, to a user comment, stored as an
 * EntityCommentDetails row keyed by the comment's Id. An untyped detail object is converted to a
 * private view model. ValidateDetail checks it, SaveDetail updates or creates the row, and
 * DeleteDetail removes it. GetDetail maps the row back for the base class's cached Detail
 * property.
 */
using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Utility;
using Newtonsoft.Json;
using AutoMapper;

namespace FensaTix.v3.Domain.Objects
{
    public class EntityComment: UserCommentDecorator
    {
        private EntityCommentDetailsRepository _EntityCommentDetailsRepository;
        private Mapper _detailMapper;

        public EntityComment(UserComments userComment) : base(userComment){
            this._EntityCommentDetailsRepository = new EntityCommentDetailsRepository();
            this._detailMapper = AutoMapperUtility.CreateMapper<EntityCommentVM, EntityCommentDetails>(true);
        }

        /// <summary>
        /// Returns false when the detail cannot be converted or either field fails IsNullOrEmpty.
        /// Run it before SaveDetail, which dereferences the converted value without a null check.
        /// </summary>
        public override bool ValidateDetail(object detail){
            var detailVM = GetDetailVM(detail);
            return (detailVM!=null && !(detailVM.EntityType.IsNullOrEmpty()) && !(detailVM.EntityId.IsNullOrEmpty())); 
        }

        public override void SaveDetail(object detail){
            var detailVM = GetDetailVM(detail);

            // Takes the first row already stored for this comment, or else a new one, so saving
            // again hands that same row to Upsert.
            var dbEntityCommentDetails = _EntityCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            if(dbEntityCommentDetails == null) dbEntityCommentDetails = new EntityCommentDetails();

            dbEntityCommentDetails.UserCommentId = this.Id;
            dbEntityCommentDetails.EntityType = detailVM.EntityType;
            dbEntityCommentDetails.EntityId = detailVM.EntityId;

            _EntityCommentDetailsRepository.Upsert(dbEntityCommentDetails);
        }

        public override void DeleteDetail(){
            var dbEntityCommentDetails = _EntityCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            // No row for this comment means nothing to delete.
            if(dbEntityCommentDetails == null) return;
            _EntityCommentDetailsRepository.Delete(dbEntityCommentDetails);
        }

        protected override object GetDetail(){
            var dbEntityCommentDetails = _EntityCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            // A missing row yields null, which the base Detail getter does not cache.
            if(dbEntityCommentDetails == null) return null;

            return _detailMapper.Map<EntityCommentVM>(dbEntityCommentDetails);
        }

        /// <summary>
        /// Serializes the input and deserializes it as EntityCommentVM, so any shape whose property
        /// names match converts. An exception, such as one from an EntityType that is not numeric,
        /// yields null.
        /// </summary>
        private EntityCommentVM GetDetailVM(object detail){
            try{
                var EntityCommentDetail = JsonConvert.DeserializeObject<EntityCommentVM>(JsonConvert.SerializeObject(detail));
                return EntityCommentDetail;
            }catch(Exception) {
                return null;
            }
        }

        private class EntityCommentVM{
            public int EntityType {get;set;}
            public string EntityId {get;set;}
        }
    }
}
