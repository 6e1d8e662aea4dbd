/*
 * Adds a start and end UTC date to a user comment, stored as a DateCommentDetails row keyed by the
 * comment's Id. Callers hand in an untyped detail object, which is converted to a private view
 * model. ValidateDetail checks it, SaveDetail updates or creates the row, and DeleteDetail removes
 * it. GetDetail maps the row back for the base class's cached Detail property.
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
    public class DateComment: UserCommentDecorator
    {
        private DateCommentDetailsRepository _dateCommentDetailsRepository;
        private Mapper _detailMapper;

        public DateComment(UserComments userComment) : base(userComment){
            this._dateCommentDetailsRepository = new DateCommentDetailsRepository();
            this._detailMapper = AutoMapperUtility.CreateMapper<DateCommentVM, DateCommentDetails>(true);
        }

        /// <summary>
        /// Returns false when the detail cannot be converted or either date fails IsNullOrEmpty.
        /// Callers should run this before SaveDetail, which does not check for null.
        /// </summary>
        public override bool ValidateDetail(object detail){
            var detailVM = GetDetailVM(detail);
            return (detailVM!=null && !(detailVM.StartUtcDateTime.IsNullOrEmpty()) && !(detailVM.EndUtcDateTime.IsNullOrEmpty())); 
        }

        public override void SaveDetail(object detail){
            var detailVM = GetDetailVM(detail);

            // Reuses the first existing row for this comment, or else starts a new one, so a
            // second save hands the existing row to Upsert.
            var dbDateCommentDetails = _dateCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            if(dbDateCommentDetails == null) dbDateCommentDetails = new DateCommentDetails();

            dbDateCommentDetails.UserCommentId = this.Id;
            dbDateCommentDetails.StartUtcDateTime = detailVM.StartUtcDateTime;
            dbDateCommentDetails.EndUtcDateTime = detailVM.EndUtcDateTime;

            _dateCommentDetailsRepository.Upsert(dbDateCommentDetails);
        }

        public override void DeleteDetail(){
            var dbDateCommentDetails = _dateCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            // Deleting a comment that has no date row is a no-op.
            if(dbDateCommentDetails == null) return;
            _dateCommentDetailsRepository.Delete(dbDateCommentDetails);
        }

        protected override object GetDetail(){
            var dbDateCommentDetails = _dateCommentDetailsRepository.GetWhere(e=>e.UserCommentId==this.Id).FirstOrDefault();
            // Returns null when no row exists, which the base Detail property passes through
            // without caching.
            if(dbDateCommentDetails == null) return null;

            return _detailMapper.Map<DateCommentVM>(dbDateCommentDetails);
        }

        /// <summary>
        /// Round-trips through JSON so that any input with matching property names, such as an
        /// anonymous object, parsed JSON or another class, becomes a DateCommentVM. Any failure
        /// returns null instead of throwing.
        /// </summary>
        private DateCommentVM GetDetailVM(object detail){
            try{
                var DateCommentDetail = JsonConvert.DeserializeObject<DateCommentVM>(JsonConvert.SerializeObject(detail));
                return DateCommentDetail;
            }catch(Exception) {
                return null;
            }
        }

        private class DateCommentVM{
            public DateTime StartUtcDateTime {get;set;}
            public DateTime EndUtcDateTime {get;set;}
        }
    }
}
