namespace Service.ViewModel
{
    /// <summary>
    /// Grade plus one free-text parameter for ending commissioning.
    /// </summary>
    public class EndCommissionDetailVM
    {
        //INPUT SAMPLE
        //{
        //  "Grade": "PQG",
        //  "param": "Is powered via external power from the site",
        //}
        public string Grade { get; set; }
        public string param { get; set; }
    }
}
