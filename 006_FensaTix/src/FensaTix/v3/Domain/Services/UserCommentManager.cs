using System;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.v3.Domain.Objects;
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// User comments: the comment row and, through the decorator of its Type (UserCommentType), its detail.
    /// </summary>
    public class UserCommentManager
    {
        private readonly UserCommentsRepository _userCommentsRepository;

        public UserCommentManager()
        {
            _userCommentsRepository = new UserCommentsRepository();
        }

        /// <summary>
        /// Stores the comment and its detail; a detail the comment's type does not accept is refused before anything
        /// is stored.
        /// </summary>
        public UserCommentDecorator AddComment(UserCommentsVM userCommentsVM)
        {
            var userComment = new UserComments
            {
                Type = userCommentsVM.Type,
                CompanyId = userCommentsVM.CompanyId,
                UserId = userCommentsVM.UserId,
                Comment = userCommentsVM.Comment,
                CreatedUtcDateTime = DateTime.UtcNow,
            };
            if (!CreateInstance(userComment).ValidateDetail(userCommentsVM.Detail))
            {
                throw new Exception("Invalid comment detail.");
            }

            _userCommentsRepository.Create(userComment);
            var instance = CreateInstance(userComment);
            instance.SaveDetail(userCommentsVM.Detail);
            return instance;
        }

        /// <summary>
        /// Changes the text and the detail of the comment with the given Id; its type stays.
        /// </summary>
        public UserCommentDecorator EditComment(UserCommentsVM userCommentsVM)
        {
            var userComment = GetComment(userCommentsVM.Id);
            var instance = CreateInstance(userComment);
            if (!instance.ValidateDetail(userCommentsVM.Detail))
            {
                throw new Exception("Invalid comment detail.");
            }

            userComment.Comment = userCommentsVM.Comment;
            _userCommentsRepository.Update(userComment);
            instance.SaveDetail(userCommentsVM.Detail);
            return instance;
        }

        /// <summary>
        /// Deletes the comment's detail, then the comment.
        /// </summary>
        public void RemoveComment(long id)
        {
            var userComment = GetComment(id);
            CreateInstance(userComment).DeleteDetail();
            _userCommentsRepository.Delete(userComment);
        }

        private UserComments GetComment(long id)
        {
            return _userCommentsRepository.GetOne(c => c.Id == id) ?? throw new Exception($"Comment {id} not found.");
        }

        private static UserCommentDecorator CreateInstance(UserComments userComment)
        {
            switch ((UserCommentType)userComment.Type)
            {
                case UserCommentType.General:
                    return new UserCommentDecorator(userComment);
                case UserCommentType.Date:
                    return new DateComment(userComment);
                case UserCommentType.Entity:
                    return new EntityComment(userComment);
                default:
                    throw new Exception("Comment type not found");
            }
        }
    }
}
