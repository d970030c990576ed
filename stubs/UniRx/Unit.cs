// Stand-in for UniRx's Unit: the "no value" value that event streams carry.
namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default(Unit);
    }
}
