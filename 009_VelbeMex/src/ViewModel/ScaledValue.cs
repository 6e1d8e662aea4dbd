namespace VelbeMex.ViewModel
{
    /// <summary>
    /// One value of DataPreparationVM.Data; no caller reads its members yet.
    /// </summary>
    public class ScaledValue
    {
    }
}
