/*
 * Chat API shapes: a login response whose data carries userId and authToken, and a room list whose
 * update array holds rooms by _id and name. RocketChatVM itself has no members.
 */
using System.Collections.Generic;

namespace Service.ViewModel
{
    public class RocketChatVM
    {
        public RocketChatVM()
        {

        }
    }

    public class RocketChatLoginResponseVM
    {
        public RocketChatUserVM data { get; set; }
    }

    public class RocketChatUserVM
    {
        public string userId { get; set; }
        public string authToken { get; set; }
    }

    public class RocketChatGetRoomResponseVM
    {
        public List<RocketChatRoomVM> update { get; set; }
    }

    public class RocketChatRoomVM
    {
        public string _id { get; set; }
        public string name { get; set; }
    }
}
