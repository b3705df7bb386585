// Stand-in for FMOD: the result codes that the calls return.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
    }
}
