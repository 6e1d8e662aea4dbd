using System;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;

namespace DataManagerAPI.GraphQL
{
    /// <summary>
    /// The schema served on /graphql: the root queries, no mutation.
    /// </summary>
    public class GraphSchema : Schema
    {
        public GraphSchema(IServiceProvider services) : base(services)
        {
            Query = services.GetRequiredService<RootQuery>();
        }
    }
}
