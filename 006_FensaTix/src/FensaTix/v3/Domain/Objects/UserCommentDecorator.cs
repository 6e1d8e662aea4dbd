/*
 * Wraps a UserComments entity, exposing its columns read-only along with a lazily loaded Detail.
 * Subclasses override the virtual detail hooks, whose defaults accept any detail, save and delete
 * nothing, and load null.
 */
using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;

namespace FensaTix.v3.Domain.Objects
{
    public class UserCommentDecorator
    {
        private readonly UserComments _userCommentEntity;

        public UserCommentDecorator(UserComments userComment){
            this._userCommentEntity = userComment;
        }

        public long Id => _userCommentEntity.Id;
        public int Type => _userCommentEntity.Type;
        public long CompanyId => _userCommentEntity.CompanyId;
        public long UserId => _userCommentEntity.UserId;
        public string Comment => _userCommentEntity.Comment;
        public DateTime CreatedUtcDateTime => _userCommentEntity.CreatedUtcDateTime;
        /// <summary>
        /// GetDetail runs on the first read and a non-null result is cached. A null result is not
        /// cached, so each read calls GetDetail again, and SaveDetail or DeleteDetail do not clear
        /// the cached value.
        /// </summary>
        public object Detail {
            get {
                if(_detail==null) _detail = GetDetail();
                return _detail;
            }
        }
        private object _detail = null;

        public virtual bool ValidateDetail(object detail){return true;}
        public virtual void SaveDetail(object detail){}
        public virtual void DeleteDetail(){}
        protected virtual object GetDetail(){ return null; }
    }
}
