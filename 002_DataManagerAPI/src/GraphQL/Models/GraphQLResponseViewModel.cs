/*
 * Shapes the GraphQL output. Each list response carries a total count next to its rows, whether
 * held in the shared data property or in a subclass's own named property. The ObjectGraphType
 * classes expose the view models' properties as schema fields. The health-check and company list
 * types pair a count field with a list field, declared by name, that holds the typed rows. Because
 * those list fields give only a name, the row objects stored in the matching property must fit the
 * item type's fields.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.ViewModels;
using GraphQL.Types;
using System;

namespace DataManagerAPI.GraphQL.Models
{
    public class GraphQLResponseViewModel
    {
        public Int64 count { get; set; }
        public object data { get; set; }
    }

    /// <summary>
    /// Holds the result of a count query, read from its totalCount column.
    /// </summary>
    public class DruidResultTotalCountViewModel
    {
        public Int64 totalCount { get; set; }
    }

    public class CompanyListResponseViewModel : GraphQLResponseViewModel
    {
        public object company { get; set; }
    }

    public class BranchListResponseViewModel : GraphQLResponseViewModel
    {
        public object branch { get; set; }
    }

    public class DeviceListResponseViewModel : GraphQLResponseViewModel
    {
        public object device { get; set; }
    }

    public class DeviceHealthCheckLogType : ObjectGraphType<DeviceHealthCheckLogViewModel>
    {
        public DeviceHealthCheckLogType()
        {
            Field(x => x.Serial);
            Field(x => x.HealthCheckType);
            Field(x => x.HealthCheckInfo);
            Field(x => x.UploadedUTCDateTime);
            Field(x => x.UploadedLocalDateTime);
        }
    }

    public class FfCameraType : ObjectGraphType<Ffcameras>
    {
        public FfCameraType()
        {
            Field(x => x.BranchId);
            Field(x => x.Serial);
        }
    }
    public class DeviceHealthCheckLogResponseType : ObjectGraphType<GraphQLResponseViewModel>
    {
        public DeviceHealthCheckLogResponseType()
        {
            Field(x => x.count);
            // Declared by name only, so the default resolver reads the source object's data
            // property, which must hold objects shaped like DeviceHealthCheckLogViewModel.
            Field<ListGraphType<DeviceHealthCheckLogType>>("data");
        }
    }

    public class CompanyListType : ObjectGraphType<CompanyListResponseViewModel>
    {
        public CompanyListType()
        {
            Field(x => x.count);
            // Resolved by name from the company property, so that object must hold items matching
            // CompanyType's fields.
            Field<ListGraphType<CompanyType>>("company");
        }
    }

}
