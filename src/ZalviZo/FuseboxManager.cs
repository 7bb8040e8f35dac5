/*
 * Declares an empty singleton class that adds no members of its own.
 */
namespace ZalviZo
{
    public class FuseboxManager : Singleton<FuseboxManager>
    {
    }
}
