// Stand-in for SimpleJSON: only its namespace is imported (TouchScreen); nothing in it is called.
namespace SimpleJSON
{
    public class JSONNode { }
}
