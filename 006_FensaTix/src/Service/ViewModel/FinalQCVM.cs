namespace Service.ViewModel
{
    /// <summary>
    /// Same shape as the pre-commission detail.
    /// </summary>
    public class PreFinalQCVM : PreCommissionDetailVM { }
    /// <summary>
    /// Grade and remark read from the JSON body of the final QC calls.
    /// </summary>
    public class FinalQCDetailVM
    {
        //INPUT SAMPLE
       //{
       //   "Grade": "PQG",
       //   "Remarks":"This is a remark"
       //}

        public string Grade { get; set; }
        public string Remarks { get; set; }
    }
}
