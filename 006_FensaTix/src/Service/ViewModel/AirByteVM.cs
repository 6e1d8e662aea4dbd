/*
 * Declares the JSON shapes for Airbyte workspaces, source and destination definitions, sources,
 * destinations, connections and jobs. Fields shared by create and update calls sit in the
 * *CommonVM base classes. Create variants add the parent ids, and update variants add the id of
 * the existing object. AirbyteSourceVM, AirbyteDestinationVM and AirbyteConnectionVM implement
 * both interfaces, so one instance can serve either call. JsonProperty pins a wire name.
 * Properties without one go out under their own C# names, which are already camelCase except in
 * AirByteCredentialDetails and AirbyteConnectionConfiguration.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Service.ViewModel
{
    /// <summary>
    /// Wrapper for a list response whose items sit under the workspaces key.
    /// </summary>
    public class AirbyteWorkspacesVM
    {
        [JsonProperty("workspaces")]
        public List<AirbyteWorkspaceVM> workspaces { get; set; }
    }
    public class AirbyteWorkspaceVM
    {
        [JsonProperty("workspaceId")]
        public string workspaceId { get; set; }

        [JsonProperty("customerId")]
        public string customerId { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("slug")]
        public string slug { get; set; }

        [JsonProperty("initialSetupComplete")]
        public bool initialSetupComplete { get; set; }

        [JsonProperty("displaySetupWizard")]
        public bool displaySetupWizard { get; set; }

        [JsonProperty("anonymousDataCollection")]
        public bool anonymousDataCollection { get; set; }

        [JsonProperty("news")]
        public bool news { get; set; }

        [JsonProperty("securityUpdates")]
        public bool securityUpdates { get; set; }

        /// <summary>
        /// The wire key notificationSettings lands in a property named notifications, kept as an
        /// untyped list.
        /// </summary>
        [JsonProperty("notificationSettings")]
        public List<object> notifications { get; set; }

        [JsonProperty("defaultGeography")]
        public string defaultGeography { get; set; }
    }

    /// <summary>
    /// Has no JSON attributes, so its PascalCase names are used as written.
    /// </summary>
    public class AirByteCredentialDetails
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
    public class AirbyteSourceDefinitionsVM
    {
        [JsonProperty("sourceDefinitions")]
        public List<AirbyteSourceDefinitionVM> sourceDefinitions { get; set; }
    }

    public class AirbyteSourceDefinitionVM
    {
        [JsonProperty("sourceDefinitionId")]
        public string sourceDefinitionId { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("dockerRepository")]
        public string dockerRepository { get; set; }

        [JsonProperty("dockerImageTag")]
        public string dockerImageTag { get; set; }

        [JsonProperty("documentationUrl")]
        public string documentationUrl { get; set; }

        [JsonProperty("icon")]
        public string icon { get; set; }

        [JsonProperty("protocolVersion")]
        public string protocolVersion { get; set; }

        [JsonProperty("releaseStage")]
        public string releaseStage { get; set; }

        [JsonProperty("sourceType")]
        public string sourceType { get; set; }
    }

    /// <summary>
    /// connectionConfiguration is typed as object, so any connector's configuration shape fits.
    /// </summary>
    public class AirbyteSourceCommonVM
    {
        public object connectionConfiguration { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
    }

    /// <summary>
    /// Create variant: names the workspace and the definition to instantiate, with no sourceId yet.
    /// </summary>
    public class AirbyteCreateSourceVM : AirbyteSourceCommonVM, IAirbyteCreateSourceVM
    {
        public string workspaceId { get; set; }
        public string sourceDefinitionId { get; set; }
    }

    /// <summary>
    /// Update variant: identifies the existing source by sourceId alone.
    /// </summary>
    public class AirbyteUpdateSourceVM : AirbyteSourceCommonVM, IAirbyteUpdateSourceVM
    {
        public string sourceId { get; set; }
    }

    /// <summary>
    /// Holds both sets of ids plus sourceName, satisfying the create and the update interface.
    /// </summary>
    public class AirbyteSourceVM : AirbyteSourceCommonVM, IAirbyteCreateSourceVM, IAirbyteUpdateSourceVM
    {
        public string workspaceId { get; set; }
        public string sourceDefinitionId { get; set; }
        public string sourceName { get; set; }
        public string sourceId { get; set; }
    }

    /// <summary>
    /// On the wire this nests as type plus params.connectionConfiguration.
    /// </summary>
    public class AirbyteDriverParams
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("params")]
        public AirbyteDriverParamsConnectionConfiguration Params { get; set; }
    }

    public class AirbyteDriverParamsConnectionConfiguration
    {
        [JsonProperty("connectionConfiguration")]
        public AirbyteConnectionConfiguration ConnectionConfiguration { get; set; }
    }

    /// <summary>
    /// Without JsonProperty its names are sent in PascalCase. Port is an int, so an absent value
    /// deserializes as 0.
    /// </summary>
    public class AirbyteConnectionConfiguration
    {
        public bool IsDynamicPath { get; set; }
        public string DynamicPathType { get; set; }
        public string Type { get; set; }
        public string HostAddress { get; set; }
        public int Port { get; set; }
        public string FolderPath { get; set; }
        public string FilePattern { get; set; }
        public string Username { get; set; }
        public string FileType { get; set; }
        public string AuthMethod { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Mirrors AirbyteSourceCommonVM for destinations, with an untyped connectionConfiguration.
    /// </summary>
    public class AirbyteDestinationCommonVM
    {
        public object connectionConfiguration { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
    }

    /// <summary>
    /// Create variant: workspace and destination definition ids.
    /// </summary>
    public class AirbyteCreateDestinationVM : AirbyteDestinationCommonVM, IAirbyteCreateDestinationVM
    {
        public string workspaceId { get; set; }
        public string destinationDefinitionId { get; set; }
    }

    /// <summary>
    /// Update variant: identifies the existing destination by destinationId.
    /// </summary>
    public class AirbyteUpdateDestinationVM : AirbyteDestinationCommonVM, IAirbyteUpdateDestinationVM
    {
        public string destinationId { get; set; }
    }

    /// <summary>
    /// Wrapper for a list response under the destinations key.
    /// </summary>
    public class AirbyteDestinationObj
    {
        [JsonProperty("destinations")]
        public List<AirbyteDestinationVM> destinations { get; set; }
    }

    /// <summary>
    /// Holds both create and update ids plus a display name and icon.
    /// </summary>
    public class AirbyteDestinationVM : AirbyteDestinationCommonVM, IAirbyteCreateDestinationVM, IAirbyteUpdateDestinationVM
    {
        public string destinationDefinitionId { get; set; }
        public string destinationId { get; set; }
        public string workspaceId { get; set; }
        public string destinationName { get; set; }
        public string icon { get; set; }
    }
    /// <summary>
    /// Fields shared by connection create and update. scheduleData is untyped, so differing
    /// schedule shapes deserialize.
    /// </summary>
    public class AirbyteConnectionCommonVM
    {
        public AirbyteSyncCatalogObjVM syncCatalog { get; set; }
        public string prefix { get; set; }
        public string namespaceDefinition { get; set; }
        public string namespaceFormat { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
        public string scheduleType { get; set; }
        public object scheduleData { get; set; }
        public string status { get; set; }
        public string geography { get; set; }
        public string nonBreakingChangesPreference { get; set; }
    }

    /// <summary>
    /// Create variant: links a source to a destination, carrying operations as full objects.
    /// </summary>
    public class AirbyteCreateConnectionVM : AirbyteConnectionCommonVM, IAirbyteCreateConnectionVM
    {
        public string sourceId { get; set; }
        public string destinationId { get; set; }
        public List<object> operations { get; set; }
    }

    /// <summary>
    /// Update variant: refers to operations by operationIds and adds the breakingChange and
    /// notifySchemaChanges flags.
    /// </summary>
    public class AirbyteUpdateConnectionVM : AirbyteConnectionCommonVM, IAirbyteUpdateConnectionVM
    {
        public string connectionId { get; set; }
        public List<string> operationIds { get; set; }
        public bool breakingChange { get; set; }
        public bool notifySchemaChanges { get; set; }
    }

    /// <summary>
    /// Superset of both variants, adding schedule and sourceCatalogId.
    /// </summary>
    public class AirbyteConnectionVM : AirbyteConnectionCommonVM, IAirbyteCreateConnectionVM, IAirbyteUpdateConnectionVM
    {
        public string sourceId { get; set; }
        public string destinationId { get; set; }
        public string connectionId { get; set; }
        public List<string> operationIds { get; set; }
        public object schedule { get; set; }
        public string sourceCatalogId { get; set; }
        public bool breakingChange { get; set; }
        public bool notifySchemaChanges { get; set; }
        public List<object> operations { get; set; }
    }

    /// <summary>
    /// The catalog is a list of entries, each pairing a stream description with its per-stream
    /// config.
    /// </summary>
    public class AirbyteSyncCatalogObjVM
    {
        [JsonProperty("streams")]
        public List<AirbyteSyncCatalogStreamVM> streams { get; set; }
    }

    public class AirbyteSyncCatalogStreamVM
    {
        [JsonProperty("stream")]
        public AirbyteStreamVM stream { get; set; }

        [JsonProperty("config")]
        public AirbyteConfigVM config { get; set; }
    }

    public class AirbyteStreamVM
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("jsonSchema")]
        public object jsonSchema { get; set; }

        [JsonProperty("supportedSyncModes")]
        public List<string> supportedSyncModes { get; set; }

        /// <summary>
        /// Cursor and key lists are untyped, so any entry shape in the JSON is accepted.
        /// </summary>
        [JsonProperty("defaultCursorField")]
        public List<object> defaultCursorField { get; set; }

        [JsonProperty("sourceDefinedPrimaryKey")]
        public List<object> sourceDefinedPrimaryKey { get; set; }
    }

    public class AirbyteConfigVM
    {
        [JsonProperty("syncMode")]
        public string syncMode { get; set; }

        [JsonProperty("cursorField")]
        public List<object> cursorField { get; set; }

        [JsonProperty("destinationSyncMode")]
        public string destinationSyncMode { get; set; }

        [JsonProperty("primaryKey")]
        public List<object> primaryKey { get; set; }

        [JsonProperty("aliasName")]
        public string aliasName { get; set; }

        [JsonProperty("selected")]
        public bool selected { get; set; }

        [JsonProperty("fieldSelectionEnabled")]
        public bool fieldSelectionEnabled { get; set; }
    }
    public class AirbyteJobVM
    {
        [JsonProperty("job")]
        public AirbyteJobSubJobVM job { get; set; }
    }

    /// <summary>
    /// createdAt and updatedAt are held as long integers, exactly as received.
    /// </summary>
    public class AirbyteJobSubJobVM
    {
        [JsonProperty("id")]
        public long id { get; set; }

        [JsonProperty("configType")]
        public string configType { get; set; }

        [JsonProperty("configId")]
        public string configId { get; set; }

        [JsonProperty("createdAt")]
        public long createdAt { get; set; }

        [JsonProperty("updatedAt")]
        public long updatedAt { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }
    }
}
