namespace DataManagerAPI.Databases
{
    /// <summary>
    /// DatabaseType of a Config.json connection entry.
    /// </summary>
    public enum DatabaseType
    {
        SQL = 1,
        MYSQL = 2,
    }
}
