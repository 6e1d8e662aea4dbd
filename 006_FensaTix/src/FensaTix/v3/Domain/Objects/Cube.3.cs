using FensaTix.TORTELIOEnum;
using MetaDataRepository;
using MetaUtility;

namespace FensaTix.v3.Domain.Objects
{
    public partial class Cube
    {
    }
}
