namespace Service.ViewModel
{
    /// <summary>
    /// Same shape as the final QC detail input.
    /// </summary>
    public class HardwareTestDetailVM 
    {
        //INPUT SAMPLE
        //{
        //  "Grade": "PQG",
        //  "Remarks":"This is a remark"
        //}

        public string Grade { get; set; }
        public string Remarks { get; set; }
    }
}
