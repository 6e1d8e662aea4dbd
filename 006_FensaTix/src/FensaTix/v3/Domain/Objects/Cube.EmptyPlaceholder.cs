using FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    public partial class Cube
    {
    }
}
