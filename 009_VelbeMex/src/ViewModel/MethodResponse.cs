/*
 * Result shapes plus CubeFilter, a member, operator and values filter.
 */
using System.Collections.Generic;

namespace VelbeMex.ViewModel
{
    public class CubeFilter
    {
        public string member { get; set; }
        public string @operator { get; set; }
        public List<string> values { get; set; }
    }

    public class MethodResponse
    {
        /// <summary>
        /// IsSuccess starts true while IsSuccessful starts false; they are set independently.
        /// </summary>
        public bool IsSuccess { get; set; }= true;
        public bool IsSuccessful { get; set; }
        public string Error { get; set; }=""; // editable error message for device and user UI
        public string Message { get; set; }="";
        public string ErrorMessage { get; set; } // error for log purpose
        /// <summary>
        /// data and Data are two separate properties differing only in case.
        /// </summary>
        public object data { get; set; } 
        public object Data { get; set; }   
    }
}
