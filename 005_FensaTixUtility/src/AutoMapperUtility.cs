using AutoMapper;

namespace FensaTix.Utility
{
    /// <summary>
    /// AutoMapper mappers between two types whose members share their names.
    /// </summary>
    public static class AutoMapperUtility
    {
        /// <summary>
        /// A mapper from TSource to TDestination, and back as well when reverseMap is true.
        /// </summary>
        public static Mapper CreateMapper<TSource, TDestination>(bool reverseMap = false)
        {
            var configuration = new MapperConfiguration(cfg =>
            {
                var map = cfg.CreateMap<TSource, TDestination>();
                if (reverseMap)
                {
                    map.ReverseMap();
                }
            });
            return new Mapper(configuration);
        }
    }
}
