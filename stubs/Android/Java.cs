// Stand-in for Mono.Android's Java.Lang.Object: the base of every Android object the app handles.
namespace Java.Lang
{
    public class Object
    {
    }
}
