namespace DataManagerAPI.Databases.RetailCamControlPanel {
    /// <summary>
    /// Rows of AllServerBranches as Startup's EDM serves them under the entity set
    /// "AllServerBranchesTest"; the context does not map it.
    /// </summary>
    public partial class AllServerBranchesVM : AllServerBranches {
    }
}
