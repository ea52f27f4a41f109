// Stand-in for UnityEngine.Light: a component the game only switches on and off; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
